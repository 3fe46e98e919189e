using System.Linq;
using TalreLin.AccountServices.Storage;
using TalreLin.Algebra.App.Storage;
using TalreLin.Algebra.Core.Progression;
using Ralvania.Profiles;
using UnityEngine.SceneManagement;
using VALROVIA.Persistence;
using Zenject;
using Scene = UnityEngine.SceneManagement.Scene;

namespace TalreLin.Algebra.App
{
	/// <summary>
	/// This class is used to provide binding of necessary object according to the Profile and to Account.
	/// Bindings are mainly :
	/// - DataStorage depending of the profile app
	/// 
	/// </summary>
	public class ProfileContext : MonoInstaller
	{
		public static ProfileContext Instance { get; private set; }

		[Inject]
		private IProfile profile;
		[Inject] 
		private ISerializor<string> dataSerializer;
		public static IAppContextServiceLayer AppContextService => AppContextLayerHelper.implementation;


		public IProfile Profile => this.profile;
		public string LevelToLoad { get; set; }

		public override void InstallBindings()
		{
			Instance = this;

			// Every profile gets its own save path and storage keyed by its Id, so profiles never
			// share saved data.
			string lProfilePerisistencePath = StorageUtility.GetProfileSavePath(this.Profile.Id);

			ObjectFileStorer lFileStorer = new ObjectFileStorer(this.dataSerializer, lProfilePerisistencePath);
			IFullDataStorage lStorage = new FileBaseStorageWithId(lFileStorer, this.Profile.Id );

			// The same storage instance is handed only to these two consumers; other injections of
			// IFullDataStorage are not satisfied by this binding.
			Container.Bind<IFullDataStorage>().FromInstance(lStorage).WhenInjectedInto<DataStorageManagerAdderAndRemover>();
			Container.Bind<IFullDataStorage>().FromInstance(lStorage).WhenInjectedInto<ProgressionManager>();

			Container.BindInterfacesTo<DataStorageManagerAdderAndRemover>().AsSingle();
			Container.BindInterfacesAndSelfTo<ProgressionManager>().AsSingle();

			Container.BindInterfacesTo< ProgressionLevelBundleUpdater >().AsSingle();

			// Unsubscribed in OnDestroy, otherwise the static scene event would keep this
			// installer alive and call it after destruction.
			SceneManager.sceneLoaded += OnSceneLoaded;
		}


		private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			var sceneContexts = scene.GetRootGameObjects().Select(go => go.GetComponent<SceneContext>());

			// Takes the first root SceneContext's parent contracts; a scene with no SceneContext
			// is left alone.
			if ((from context in sceneContexts where context select context.ParentContractNames).FirstOrDefault()?.Contains("Profile") == true)
			{
				// A scene whose context is parented to the Profile contract becomes the active
				// scene for newly created objects.
				SceneManager.SetActiveScene(scene);
			}
		}

		void OnDestroy()
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}
	}
}
