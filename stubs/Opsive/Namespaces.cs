// Stand-in for Opsive's Ultimate Character Controller namespaces that the game names only in a
// using. Not Opsive's code.
namespace Opsive.UltimateCharacterController.Inventory { }
namespace Opsive.UltimateCharacterController.Objects.CharacterAssist { }
namespace Opsive.Shared.Events { }
