using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using Zenject;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A fresh run of the program through the host, with no saved data unless kept.</summary>
    public sealed class Play : IDisposable
    {
        public readonly StringWriter Output = new StringWriter();
        public readonly StringWriter Errors = new StringWriter();
        public readonly Session Session;

        public Play(string scene, bool keepSaves = false)
        {
            if (!keepSaves && Directory.Exists(Application.persistentDataPath)) { Directory.Delete(Application.persistentDataPath, true); }
            // A new run starts with no island remembered, as a new process would.
            TalreLin.Algebra.Menus.Levels.ChapterMenu.SetCurrentIsland("AppStore", 0);
            Session = new Session(Output, Errors);
            Session.Start(scene);
        }

        public T Resolve<T>() => ProjectContext.Instance.Container.Resolve<T>();

        /// <summary>A service of the profile's context (progression, storage).</summary>
        public T ResolveProfile<T>() =>
            UnityEngine.Object.FindObjectsOfType<SceneContext>().First(c => c.ContractNames.Contains("Profile")).Container.Resolve<T>();

        public string Show() => Session.Show();

        public void Dispose() { Session.Dispose(); }
    }
}
