// Replacement for the outside scene-context loader and the command and family-area libraries:
// a loader that loads scenes through the engine and tells which are loaded, the installer that
// binds it in a scene's context, the command base the modal commands derive from, and the test
// for the hub's family area (a scene the host program would own; none here).
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace TalreLin.Zenject.SceneContextHierarchy
{
    public enum LoadSceneRelationship { Sibling }

    public interface ISceneContextLoader
    {
        bool IsLoaded(string sceneName);
        UniTask LoadSceneAsync(string sceneName, LoadSceneMode mode, LoadSceneRelationship relationship);
    }

    public class SceneContextLoader : ISceneContextLoader
    {
        public bool IsLoaded(string sceneName) => SceneManager.GetSceneByName(sceneName).isLoaded;

        /// <summary>Completes once the scene is loaded (the next frame).</summary>
        public UniTask LoadSceneAsync(string sceneName, LoadSceneMode mode, LoadSceneRelationship relationship)
        {
            SceneManager.LoadScene(sceneName, mode);
            return UniTask.WaitUntil(() => IsLoaded(sceneName));
        }
    }

    public class SceneContextLoaderInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<ISceneContextLoader>().To<SceneContextLoader>().AsSingle();
        }
    }
}

namespace TalreLin.Commands
{
    public abstract class CommandScriptableObject : ScriptableObject
    {
        public abstract UniTask Execute(CancellationToken cancellationToken = default, IProgress<float> progress = null);
    }
}

namespace Family
{
    public static class FamilyScenes
    {
        /// <summary>The hub's family area is a scene of the host program named FamilyArea.</summary>
        public static bool IsFamilyScene(this Scene scene) => scene.name == "FamilyArea";
    }
}
