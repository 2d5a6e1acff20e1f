/*
 * Three static on/off settings, registered with the base library's config system at startup.
 */
using BaseLib.Config;
using MegaCrit.Sts2.Core.Logging;

namespace lifemastermod.Scripts;

public class ModConfig : SimpleModConfig
{
    public static bool Test1 { get; set; } = true;

    public static bool Test2 { get; set; } = false;

    public static bool Test3 { get; set; } = true;
}
