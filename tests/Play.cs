using System;
using System.IO;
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
            Session = new Session(Output, Errors);
            Session.Start(scene);
        }

        public T Resolve<T>() => ProjectContext.Instance.Container.Resolve<T>();

        public string Show() => Session.Show();

        public void Dispose() { Session.Dispose(); }
    }
}
