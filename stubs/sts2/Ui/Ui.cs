// Stand-in of the host game: logging, the mod entry attribute, hover tips, and the Godot nodes the mod derives from.
// There is no engine here: the nodes are only types, and nothing creates them.
using Godot;

namespace MegaCrit.Sts2.Core.Logging
{
    public static class Log
    {
        public static void Debug(string message) => Console.WriteLine($"[debug] {message}");
    }
}

namespace MegaCrit.Sts2.Core.Modding
{
    using System.Reflection;

    /// <summary>Loads mods as the game does: calls the method their [ModInitializer] names, once per assembly.</summary>
    public static class ModManager
    {
        private static readonly HashSet<Assembly> Loaded = new();

        public static void LoadMod(Assembly assembly)
        {
            lock (Loaded)
            {
                if (!Loaded.Add(assembly)) return;
            }
            foreach (Type type in assembly.GetTypes())
            {
                var initializer = type.GetCustomAttribute<ModInitializerAttribute>();
                if (initializer == null) continue;
                MethodInfo method = type.GetMethod(initializer.MethodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)
                    ?? throw new MissingMethodException(type.FullName, initializer.MethodName);
                method.Invoke(null, null);
            }
        }
    }

    /// <summary>Marks a mod's entry class and names the static method the game calls on load.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ModInitializerAttribute : Attribute
    {
        public ModInitializerAttribute(string methodName) => MethodName = methodName;

        public string MethodName { get; }
    }
}

namespace MegaCrit.Sts2.Core.HoverTips
{
    using MegaCrit.Sts2.Core.Entities.Cards;

    public interface IHoverTip
    {
        string Title { get; }
    }

    public record HoverTip(string Title) : IHoverTip;

    public enum StaticHoverTip { Repeat }

    public static class HoverTipFactory
    {
        public static IHoverTip FromKeyword(CardKeyword keyword) => new HoverTip(keyword.ToString());

        public static IHoverTip FromPower<T>() => new HoverTip(typeof(T).Name);

        public static IHoverTip FromCard<T>() => new HoverTip(typeof(T).Name);

        public static IHoverTip Static(StaticHoverTip tip) => new HoverTip(tip.ToString());
    }
}

namespace MegaCrit.Sts2.Core.Helpers
{
    public static class NodeExtensions
    {
        /// <summary>Adds a child node, deferred when the parent is busy.</summary>
        public static void AddChildSafely(this Node parent, Node child)
        {
            if (parent.IsInsideTree()) parent.CallDeferred(Node.MethodName.AddChild, child);
            else parent.AddChild(child);
        }
    }
}

namespace MegaCrit.Sts2.Core.Nodes.Rooms
{
    public partial class NCombatRoom : Control
    {
        /// <summary>The combat room on screen; none here.</summary>
        public static NCombatRoom? Instance { get; private set; }

        public Node CombatVfxContainer { get; private set; } = null!;
    }
}

namespace MegaCrit.Sts2.Core.Nodes.Vfx
{
    public partial class NLargeMagicMissileVfx : Node2D
    {
        public float WaitTime { get; private set; }

        /// <summary>The missile effect at a point; null, as nothing is drawn here.</summary>
        public static NLargeMagicMissileVfx? Create(Vector2 position, Color color) => null;
    }
}

namespace MegaCrit.Sts2.Core.Nodes.Vfx.Utilities
{
    public partial class NParticlesContainer : Node2D
    {
        private Godot.Collections.Array<GpuParticles2D>? _particles;

        public override void _Ready()
        {
            foreach (GpuParticles2D particles in _particles ?? new Godot.Collections.Array<GpuParticles2D>())
                particles.Emitting = true;
        }
    }
}

namespace MegaCrit.Sts2.Core.Nodes.Combat
{
    public partial class NEnergyCounter : Control
    {
    }

    public partial class NSelectionReticle : Control
    {
    }
}

namespace MegaCrit.Sts2.Core.Nodes.RestSite
{
    public partial class NRestSiteCharacter : Node2D
    {
    }
}

namespace MegaCrit.Sts2.Core.Nodes.Screens.Shops
{
    public partial class NMerchantCharacter : Node2D
    {
    }
}

namespace MegaCrit.Sts2.addons.mega_text
{
    public partial class MegaLabel : Label
    {
    }
}
