using System;
using CG;
using CG.Client;
using Photon.Pun;
using UnityEngine.UIElements;

namespace UI.Settings
{
    /// <summary>
    /// A setting that a forced config (the public or private lobby's) overrides.
    /// </summary>
    public interface IOptionsSetting
    {
        void OnApplyForcedConfig(StaticEnumerations.ConfigGroup config);
    }

    /// <summary>
    /// The lobby's player limit: the forced config's limit.
    /// </summary>
    public class PlayerLimitSetting : IOptionsSetting
    {
        public int Value;

        public void OnApplyForcedConfig(StaticEnumerations.ConfigGroup config) => Value = config.p_playerLimit;
    }

    /// <summary>
    /// An entry of a settings list, showing its setting; OnLoad shows the setting's value.
    /// </summary>
    public class SettingEntryVE : VisualElement
    {
        public object OriginalSetting;

        public virtual void OnLoad() { }
    }

    public class SliderIntSettingEntryVE : SettingEntryVE
    {
        int _value;

        public event Action<int> ValueChanged;

        // Set by the player's slider; a change is reported.
        public int Value
        {
            get => _value;
            set
            {
                if (_value == value) return;
                _value = value;
                ValueChanged?.Invoke(value);
            }
        }

        public void SetValueWithoutNotify(int value) => _value = value;

        public override void OnLoad()
        {
            if (OriginalSetting is PlayerLimitSetting limit)
                SetValueWithoutNotify(limit.Value);
        }
    }

    /// <summary>
    /// The lobby's privacy: the config forced by it, and who may change the lobby's name and limit.
    /// </summary>
    public static class PublicPrivateConfig
    {
        public const string LobbyNameKey = "LobbyName";
        public const string PlayerLimitKey = "PlayerLimit";

        public static StaticEnumerations.ConfigGroup Settings =>
            ClientConfig.Instance.data.groups[ClientConfig.PublicPrivateKey].p_isPrivate ? StaticEnumerations.ConfigGroup.PrivateGames : StaticEnumerations.ConfigGroup.PublicGames;

        public static bool CanChangeName => !PhotonNetwork.InRoom || PhotonNetwork.IsMasterClient;
        public static bool CanChangeLimit => CanChangeName;
    }
}
