/*
 * Returns the cached MainMenu, searching the scene with FindObjectOfType whenever the cache is
 * unset or points at a destroyed object.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class MainMenuBase : MonoBehaviour
{
    public MainMenu _mainMenu;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public MainMenu GetMainMenu()
    {
        if (_mainMenu == null)
        {
            _mainMenu = FindObjectOfType<MainMenu>();
        }
        
        return _mainMenu;
    }
}
