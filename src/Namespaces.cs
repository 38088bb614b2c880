// Namespaces of the game that its files name only in a using.
namespace CG.Menu { }
namespace CG.Network.Photon { }
namespace CG.Player.Device { }
namespace CG.Player.Settings { }
namespace CG.UIStates { }
namespace Gameplay.Combat.Interactions { }
namespace Gameplay.Inventory { }
namespace Network.StateMonitor { }
namespace UI.Common.Elements { }
namespace UI.Debug { }
namespace UI.HelpText { }
namespace UI.Mutators { }
namespace CG.Steam { }
