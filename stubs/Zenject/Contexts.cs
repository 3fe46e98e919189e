// Stand-in for Zenject's contexts: the program-wide ProjectContext, scene contexts parented by
// contract name, MonoInstaller and the registry of scene contexts.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenject
{
    public abstract class MonoInstaller : MonoBehaviour
    {
        protected DiContainer Container { get; private set; }

        internal void Install(DiContainer container)
        {
            Container = container;
            container.Inject(this);
            InstallBindings();
        }

        public virtual void InstallBindings() { }
    }

    public class SceneContextRegistry
    {
        readonly List<SceneContext> contexts = new List<SceneContext>();

        internal void Add(SceneContext context) { contexts.Add(context); }
        internal void Remove(SceneContext context) { contexts.Remove(context); }
        internal IEnumerable<SceneContext> All => contexts.Where(c => c);

        public SceneContext GetSceneContextForScene(string name) =>
            All.FirstOrDefault(c => c.gameObject.scene.name == name);
    }

    /// <summary>
    /// The program-wide context. The host names its installers (as the context's prefab would); the
    /// first use creates it, installs them and initializes what they bound.
    /// </summary>
    public class ProjectContext : MonoBehaviour
    {
        static ProjectContext instance;

        public static readonly List<Type> InstallerTypes = new List<Type>();
        public DiContainer Container { get; private set; }

        public static bool HasInstance => instance;

        public static ProjectContext Instance
        {
            get
            {
                if (!instance)
                {
                    var go = new GameObject("ProjectContext");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<ProjectContext>();
                    instance.Container = new DiContainer();
                    instance.Container.Bind<SceneContextRegistry>().AsSingle();
                    foreach (var type in InstallerTypes) { ((MonoInstaller)go.AddComponent(type)).Install(instance.Container); }
                    instance.Container.Start();
                    PlayerLoop.Updated += instance.Tick;
                }
                return instance;
            }
        }

        void Tick() { Container.Tick(); }

        void OnDestroy()
        {
            PlayerLoop.Updated -= Tick;
            Container.Dispose();
            if (instance == this) { instance = null; }
        }
    }

    /// <summary>
    /// A scene's context. It wakes before the other objects of its scene, takes as parent the live
    /// context that holds one of its parent contract names (else the project's), runs its installers,
    /// injects the scene's objects, then initializes what was bound.
    /// </summary>
    [DefaultExecutionOrder(-9999)]
    public class SceneContext : MonoBehaviour
    {
        public List<string> ContractNames = new List<string>();
        public List<string> ParentContractNames = new List<string>();
        public List<MonoInstaller> Installers = new List<MonoInstaller>();
        public DiContainer Container { get; private set; }

        void Awake()
        {
            var registry = ProjectContext.Instance.Container.Resolve<SceneContextRegistry>();
            var parent = registry.All.FirstOrDefault(c => c.ContractNames.Intersect(ParentContractNames).Any());
            Container = new DiContainer(parent != null ? parent.Container : ProjectContext.Instance.Container);
            Container.Bind<SceneContext>().FromInstance(this);
            registry.Add(this);
            foreach (var installer in Installers) { installer.Install(Container); }
            var scene = gameObject.scene;
            foreach (var c in PlayerLoop.Objects.Where(g => g.scene == scene).SelectMany(g => g.components).OfType<MonoBehaviour>())
            {
                if (c != this && !Installers.Contains(c as MonoInstaller)) { Container.Inject(c); }
            }
            Container.Start();
            PlayerLoop.Updated += Tick;
        }

        void Tick() { Container.Tick(); }

        void OnDestroy()
        {
            PlayerLoop.Updated -= Tick;
            if (ProjectContext.HasInstance) { ProjectContext.Instance.Container.Resolve<SceneContextRegistry>().Remove(this); }
            Container.Dispose();
        }
    }
}
