/*
 * Returns a new card list on each call; it is always empty, because nothing is added to it.
 */
using MegaCrit.Sts2.Core.Models;
using lifemastermod.Scripts.PatchesNModels;

namespace lifemastermod.Scripts.Action;

public static class MagicList
{
    public static List<CardModel> GetList()
    {
        List<CardModel> magicList = [];

        return magicList;
    }
}
