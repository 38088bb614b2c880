// The host's part: builds the scene as a scene file would, runs frames until the components have
// started, and exits.
using CG.Space;
using UnityEngine;

static partial class Program
{
    static int Main()
    {
        int exceptions = 0;
        // Every exception logged while the scene is built or run is counted, and any count above
        // zero makes the exit code 1.
        Application.logMessageReceived += (condition, stackTrace, type) => { if (type == LogType.Exception) exceptions++; };

        var ship = new GameObject("Ship").AddComponent<OrbitObject>();
        var critical = new GameObject("Critical Components").AddComponent<CriticalDestroyableComponentController>();
        critical.Ship = ship;
        foreach (var part in new[] { "Reactor", "Bridge" })
            critical.CriticalDestroyableComponents.Add(new GameObject(part).AddComponent<DestroyableComponent>());

        var menu = new GameObject("Main Menu");
        menu.AddComponent<MainMenu>();
        var menuBase = menu.AddComponent<MainMenuBase>();
        // The order matters: BuildHud creates the ClientGame and the LocalPlayer, and BuildMenu
        // reads both through their Instance properties.
        BuildCloud();
        BuildHud();
        BuildSteam();
        BuildMenu();

        // Ten frames give every component time to run Start, plus the one-shot calls the game loop
        // queues for the next frame.
        for (int frame = 0; frame < 10; frame++)
            PlayerLoop.RunFrame();

        Debug.Log($"Ship has {ship.CriticalDestroyables.Count} critical components; main menu: {menuBase.GetMainMenu()}");
        return exceptions == 0 ? 0 : 1;
    }
}
