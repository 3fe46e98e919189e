/*
 * Sets IntroMenu.DisableGUI to true and, unless the active scene is a family scene, makes sure the
 * Intro scene is loaded. It resolves the active scene's ISceneContextLoader through the
 * SceneContextRegistry in the project container. If Intro is not loaded, LoadScene fades out using
 * a new persistent fader object, then loads Intro in single mode as a sibling.
 */
using Cysharp.Threading.Tasks;
using TalreLin.Algebra.Menus.Intro;
using TalreLin.Algebra.Transitions;
using TalreLin.Commands;
using TalreLin.Zenject.SceneContextHierarchy;
using Family;
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

[CreateAssetMenu(menuName = "Kahoot/Commands/BeforeShowUIModalCommand", fileName = "BeforeShowUIModalCommand")]
public class BeforeShowUIModalCommand : CommandScriptableObject
{
    ISceneContextLoader sceneContextLoader;
    FadeInOutTransitioner fadeInOutTransitioner;

    public override async UniTask Execute(CancellationToken cancellationToken = new CancellationToken(), IProgress<float> progress = null)
    {
        Debug.Log("BeforeShowUIModalCommand");
        IntroMenu.DisableGUI = true;
        // Family scenes return here with the flag already set and no scene change.
        if (SceneManager.GetActiveScene().IsFamilyScene())
        {
            return;
        }

        sceneContextLoader = ProjectContext.Instance.Container
            .Resolve<SceneContextRegistry>()
            .GetSceneContextForScene(SceneManager.GetActiveScene().name)
            .Container.Resolve<ISceneContextLoader>();

        if (!sceneContextLoader.IsLoaded("Intro"))
        {
            await LoadScene("Intro");
        }
    }

    async UniTask LoadScene(string scene)
    {
        var fader = new GameObject("FaderGO");
        fadeInOutTransitioner = fader.AddComponent<FadeInOutTransitioner>();
        
        fadeInOutTransitioner.m_Texture = (Texture2D)Resources.Load("Images/Fx/black64");
        UnityEngine.Object.DontDestroyOnLoad(fader);

        fadeInOutTransitioner.FadeOut();
        // The fade must finish before the load starts; DontDestroyOnLoad keeps the fader alive
        // through the Single-mode scene swap.
        await UniTask.WaitUntil(() => fadeInOutTransitioner.IsFadeCompleted());
        await sceneContextLoader.LoadSceneAsync(scene, LoadSceneMode.Single, LoadSceneRelationship.Sibling);
    }
}
