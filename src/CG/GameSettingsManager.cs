using System;
using System.Collections;
using ToolClasses;
using UnityEngine;

namespace CG
{
    public class GameSettingsManager : Singleton<GameSettingsManager>
    {
    }

    public static class MonoBehaviourExtensions
    {
        /// <summary>
        /// Waits frame by frame while the condition holds, then calls then.
        /// </summary>
        public static Coroutine WaitWhile(this MonoBehaviour owner, Func<bool> condition, Action then) =>
            owner.StartCoroutine(Wait(condition, then));

        static IEnumerator Wait(Func<bool> condition, Action then)
        {
            while (condition())
                yield return null;
            then();
        }
    }
}
