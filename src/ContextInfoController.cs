/*
 * A singleton that, for a local player who is not remote, hooks the player's interaction mode
 * changes once the client game and the Photon local player exist, and hooks them again whenever
 * the game enters the controller state. It also holds the shared tooltip element whose visibility
 * the clonetube ring loop checks. On destroy it unhooks, disposes its game-state subscription and
 * removes a custom key from the local Photon player's properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CG;
using CG.Client;
using CG.Client.Player;
using CG.Client.Player.Interactions;
using CG.GameLoopStateMachine;
using CG.Menu;
using CG.Network;
using CG.Network.Photon;
using CG.Player.Device;
using CG.Player.Settings;
using Opsive.UltimateCharacterController.Objects.CharacterAssist;
using System.Collections.Generic;
using CG.Client.Player;
using CG.Client.Player.Interactions;
using CG.Network.Photon;
using CG.Player.Device;
using Photon.Pun;
using UI;
using UI.Common.Elements;
using UI.Core;
using UI.Core;
using UI.Debug;
using UnityEngine;
using UnityEngine.UIElements;
using TooltipBaseVE = UI.Core.TooltipBaseVE;
using UI.Mutators;
using UnityEngine.Localization;
using UnityEngine.Events;
using UnityEngine.Localization.Components;
using UnityEngine.UIElements;

public class ContextInfoController : ToolClasses.Singleton<ContextInfoController>
{
    /// <summary>
    /// Created with the class, before any instance exists; ClonetubeUIController reads its Visible
    /// flag to keep or stop the ring animation.
    /// </summary>
    public static TooltipBaseVE SharedContextInfoVe = new TooltipBaseVE();
    [SerializeField] public LocalizedStringTable LocalizationData;
    
    /// <summary>
    /// Holds the game-state subscription made in Start; disposed in OnDestroy.
    /// </summary>
    public AutoUnsubscribeCollection _listeners = new();
    public bool _initialized = false;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public IEnumerator Start()
    {
        // Waits for the client game and its local player; remote players leave without subscribing
        // or initializing.
        yield return new WaitUntil((() => ClientGame.Instance != null && ClientGame.Instance.LocalPlayer != null));
        if (LocalPlayer.Instance.Type == StaticEnumerations.PlayerType.Remote)
        {
            //I cannot fathom why this is here
            yield break;
        }
        
        ClientGame.Instance.OnGameStateChanged(OnGameStateChanged, _listeners);
        
        // Init also needs the Photon local player, so it waits until that exists.
        yield return new WaitUntil(() => Photon.Pun.PhotonNetwork.LocalPlayer != null);
        
        Init();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnGameStateChanged(IState oldState, IState newState)
    {
        // Init runs on entry to StateGameController and again when old and new state are the same,
        // so it can run twice for one change.
        switch (newState)
        {
            case StateGameController:
                Init();
                break;
        }
        if (oldState == newState)
        {
            Init();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init()
    {
        // Remote players are skipped here as well, since Init is also reached from state changes.
        if (ClientGame.Instance.LocalPlayer.Type == StaticEnumerations.PlayerType.Remote)
        {
            return;
        }
        
        // Init may run again; the handler is kept once.
        LocalPlayer.Instance.InteractionModeChanged -= ModeChanged;
        LocalPlayer.Instance.InteractionModeChanged += ModeChanged;

        _initialized = true;
    }
    
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ModeChanged(InteractionMode mode)
    {

    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnDestroy()
    {
        if (LocalPlayer.Instance)
        {
            LocalPlayer.Instance.InteractionModeChanged -= ModeChanged;
        }
        _listeners.Dispose();
        
        // The key is removed only when the local Photon player and its property table exist and
        // contain it.
        if (PhotonNetwork.LocalPlayer != null && PhotonNetwork.LocalPlayer.CustomProperties != null)
        {
            if (PhotonNetwork.LocalPlayer.CustomProperties.ContainsKey("CUSTOM_MUTATOR_KEY"))
            {
                PhotonNetwork.LocalPlayer.CustomProperties.Remove("CUSTOM_MUTATOR_KEY");
            }
        }
    }

}
