using Ralvania.Profiles;
using TalreLin.AccountServices.Storage;
using TalreLin.Algebra.App.Storage;
using TalreLin.AccountServices.Profiles.Views;
using TalreLin.Algebra.Core.EquationDecoder;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Storage;
using TalreLin.Algebra.Utilities;
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.Algebra.App
{
	/// <summary>
	/// The program-wide bindings (project context): one instance of each service for the whole
	/// run, and the service layer of this standalone app.
	/// </summary>
	public class AppInstaller : MonoInstaller
	{
		public override void InstallBindings()
		{
			// The settings and progress of the old version move into the save files before
			// anything reads them.
			new PlayerPrefToFileMigrator().TryMigrate();

			var serviceLayer = new DefaultServiceLayer();
			AppContextLayerHelper.implementation = serviceLayer;

			Container.Bind<IProfile>().FromInstance(serviceLayer.Profile);
			Container.Bind<ISerializor<string>>().To<JsonUtilitySerializor>().AsSingle();
			Container.Bind<AppStatusManager>().AsSingle();
			Container.Bind<TextManager>().AsSingle();
			Container.Bind<GamingStatsManager>().AsSingle();
			Container.Bind<DataStorageManager>().AsSingle();
			Container.BindInterfacesAndSelfTo<ScreenManager>().AsSingle();
			Container.BindInterfacesAndSelfTo<LevelBundleManager>().AsSingle();
			Container.BindInterfacesAndSelfTo<CardPrototypeBank>().AsSingle();
			Container.BindInterfacesAndSelfTo<EquationCardBank>().AsSingle();
			Container.BindInterfacesAndSelfTo<ChapterBank>().AsSingle();
			Container.Bind<ChapterManager>().AsSingle();
			Container.Bind<LevelBank>().AsSingle();
			Container.Bind<MouseController>().AsSingle();
			Container.Bind<ProfileAvatarBundle>().AsSingle();
		}
	}
}
