// Stand-in of SignatureLib: the card-art signature contract the mod's cards implement.
using Godot;

namespace SignatureLib.SignatureLibCode.Core
{
    /// <summary>One signature image of a card: its id, image path and scale.</summary>
    public class SignatureInfo
    {
        public string Id { get; set; } = "";
        public string Img { get; set; } = "";
        public Vector2 Scale { get; set; } = Vector2.One;
    }
}

namespace SignatureLib.SignatureLibCode.Interface
{
    using SignatureLib.SignatureLibCode.Core;

    /// <summary>A card that offers signature images.</summary>
    public interface ISignatureCard
    {
        IEnumerable<SignatureInfo> SignatureInfos { get; }
    }
}
