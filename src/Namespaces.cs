// Namespaces that files here import and that hold nothing yet.
namespace lifemastermod.Scripts.Extensions { }
namespace lifemastermod.Scripts.Character { }
namespace lifemastermod.Scripts.Cards.CardPools { }
namespace lifemastermod.Scripts.Patches.AddKeyWords { }
