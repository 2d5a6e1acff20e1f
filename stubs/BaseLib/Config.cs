// Stand-in of BaseLib: mod configs and their registry.
using System.Reflection;

namespace BaseLib.Config;

/// <summary>Exposes the subclass's public static properties as named settings.</summary>
public abstract class SimpleModConfig
{
    private IEnumerable<PropertyInfo> Properties =>
        GetType().GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => p.CanRead && p.CanWrite);

    public object? GetSetting(string name) => Property(name).GetValue(null);

    private PropertyInfo Property(string name) =>
        Properties.FirstOrDefault(p => p.Name == name) ?? throw new KeyNotFoundException($"no setting named {name}");
}

public static class ModConfigRegistry
{
    private static readonly Dictionary<string, SimpleModConfig> Configs = new();

    public static void Register(string modId, SimpleModConfig config) => Configs[modId] = config;

    public static SimpleModConfig? Get(string modId) => Configs.GetValueOrDefault(modId);
}
