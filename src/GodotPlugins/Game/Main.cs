/*
 * Native entry point that the Godot engine calls to start the .NET side of the game project. It
 * routes the core API assembly's DLL imports through the engine's library handle, loads the native
 * function table and fills the managed callback table for the engine. It then registers this
 * assembly's scripts. Any exception is written to standard error and reported back as false.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Godot;
using Godot.Bridge;
using Godot.NativeInterop;

#pragma warning disable IDE1006 // Disable warning about not following naming convention (e.g.: `_fieldName` instead of `fieldName`)

#nullable enable

namespace GodotPlugins.Game;

internal static class Main
{
    [UnmanagedCallersOnly(EntryPoint = "godotsharp_game_main_init")]
    private static godot_bool InitializeFromGameProject(IntPtr godotDllHandle, IntPtr outManagedCallbacks, IntPtr unmanagedCallbacks, int unmanagedCallbacksSize)
    {
        try
        {
            DllImportResolver dllImportResolver = new GodotDllImportResolver(godotDllHandle).OnResolveDllImport;

            var coreApiAssembly = typeof(GodotObject).Assembly;

            NativeLibrary.SetDllImportResolver(coreApiAssembly, dllImportResolver);

            NativeFuncs.Initialize(unmanagedCallbacks, unmanagedCallbacksSize);

            ManagedCallbacks.Create(outManagedCallbacks);

            // Custom init stuff

            ScriptManagerBridge.LookupScriptsInAssembly(typeof(Main).Assembly);

            return godot_bool.True;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e);
            return godot_bool.False;
        }
    }
}
