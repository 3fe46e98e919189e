/*
 * Logs its name and sets the static IntroMenu.DisableGUI flag back to false, reversing the true
 * value that BeforeShowUIModalCommand writes when it runs.
 */
using Cysharp.Threading.Tasks;
using TalreLin.Algebra.Menus.Intro;
using TalreLin.Commands;
using TalreLin.Zenject.SceneContextHierarchy;
using System;
using System.Threading;
using UnityEngine;

[CreateAssetMenu(menuName = "Kahoot/Commands/AfterCloseUIModalCommand", fileName = "AfterCloseUIModalCommand")]
public class AfterCloseUIModalCommand : CommandScriptableObject
{
    ISceneContextLoader sceneContextLoader;

    public override async UniTask Execute(CancellationToken cancellationToken = new CancellationToken(), IProgress<float> progress = null)
    {
        Debug.Log("AfterCloseUIModalCommand");
        // Because the flag is static, this write is visible to every reader without any injected
        // reference.
        IntroMenu.DisableGUI = false;
    }
}
