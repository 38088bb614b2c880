// Namespaces of the game that its files name only in a using.
namespace CG.Player.Device { }
namespace CG.UIStates { }
namespace Gameplay.Combat.Interactions { }
namespace Gameplay.Inventory { }
namespace Network.StateMonitor { }
namespace UI.Debug { }
namespace UI.HelpText { }
namespace CG.Steam { }
