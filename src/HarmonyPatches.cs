/*
 * Harmony patches that steer pawn generation using the mod's settings: skin color gene choice,
 * body type, and which hair styles are allowed. Each patch reads the static fields of
 * PawnStyleControlSettings when it is called, so settings changes affect the next pawn generated.
 * The skin color patch caches a list of non-dark genes, and the world-clearing patch empties that
 * list so it is rebuilt on next use.
 */
using HarmonyLib;
using RimWorld;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;

namespace PawnStyleControl
{
    public class HarmonyPatches
    {



        [HarmonyPatch(typeof(PawnSkinColors), "RandomSkinColorGene")]
        internal static class Patch_PawnSkinColors_RandomSkinColorGene
        {
            public static List<GeneDef> SkinColorGenesInOrder;
            /// <summary>
            /// Every path returns false, so the original method never runs. Pawns with a faction
            /// get a melanin value from the faction's range, pulled toward 0 or 1 by how far the
            /// slider is from 50. Pawns without a faction draw from the cached light-skin genes and
            /// ignore the slider.
            /// </summary>
            public static bool Prefix(Pawn pawn, ref GeneDef __result)
            {
                if (pawn.Faction != null)
                {
                    // For example, SkinColorCtrl 75 gives strength 0.5 and target 1, so a faction
                    // melanin of 0.2 becomes 0.6. At 50 the strength is 0 and the faction value is
                    // kept. At 0 or 100 the result is exactly 0 or 1.
                    float strength = Mathf.Abs((PawnStyleControlSettings.SkinColorCtrl - 50) / 50f);
                    float melanin = pawn.Faction.def.melaninRange.RandomInRange;
                    float target = PawnStyleControlSettings.SkinColorCtrl > 50 ? 1 : 0;
                    __result = PawnSkinColors.GetSkinColorGene(Mathf.Lerp(melanin, target, strength));
                    return false;
                }
                // The list is rebuilt when it is null or has been emptied. It keeps only genes
                // whose override color, or else base color, is not dark, and uses white when
                // neither color is set.
                if (SkinColorGenesInOrder == null || !SkinColorGenesInOrder.Any())
                {
                    SkinColorGenesInOrder = PawnSkinColors.SkinColorGenesInOrder.Where(x => !PawnSkinColors.IsDarkSkin(x.skinColorOverride ?? x.skinColorBase ?? Color.white)).ToList();
                }

                // If the filtered list gives no weighted pick, the choice falls back to the full
                // gene list.
                if (!SkinColorGenesInOrder.TryRandomElementByWeight(x => x.selectionWeight, out __result))
                {
                    __result = PawnSkinColors.SkinColorGenesInOrder.RandomElementByWeight(x => x.selectionWeight);
                }
                return false;
            }
        }

        [HarmonyPatch(typeof(PawnGenerator), "GetBodyTypeFor")]
        internal static class Patch_PawnGenerator_GetBodyTypeFor
        {
            /// <summary>
            /// The checks run in order and the first match wins, so a banned Male or Female result
            /// becomes Thin before the Hulk and Fat rules are checked.
            /// </summary>
            public static void Postfix(Pawn pawn, ref BodyTypeDef __result)
            {
                if (PawnStyleControlSettings.NoBodyType_Male && __result == BodyTypeDefOf.Male)
                {
                    __result = BodyTypeDefOf.Thin;
                    return;
                }
                if (PawnStyleControlSettings.NoBodyType_Female && __result == BodyTypeDefOf.Female)
                {
                    __result = BodyTypeDefOf.Thin;
                    return;
                }
                // When both Hulk and Fat are banned, the replacement is Thin if Male is also
                // banned; otherwise it is a 50/50 choice between Thin and Male.
                if (PawnStyleControlSettings.NoBodyType_Hulk && PawnStyleControlSettings.NoBodyType_Fat && (__result == BodyTypeDefOf.Hulk || __result == BodyTypeDefOf.Fat))
                {
                    if (PawnStyleControlSettings.NoBodyType_Male)
                    {
                        __result = BodyTypeDefOf.Thin;
                        return;
                    }
                    if (Rand.Value < 0.5)
                    {
                        __result = BodyTypeDefOf.Thin;
                        return;
                    }
                    else
                    {
                        __result = BodyTypeDefOf.Male;
                        return;
                    }
                }
                if (PawnStyleControlSettings.NoBodyType_Hulk && __result == BodyTypeDefOf.Hulk)
                {
                    __result = BodyTypeDefOf.Thin;
                    return;
                }
                if (PawnStyleControlSettings.NoBodyType_Fat && __result == BodyTypeDefOf.Fat)
                {
                    __result = BodyTypeDefOf.Thin;
                    return;
                }
            }
        }
        [HarmonyPatch(typeof(Verse.Profile.MemoryUtility), "ClearAllMapsAndWorld")]
        internal static class Patch_MemoryUtility_ClearAllMapsAndWorld
        {
            public static void Postfix()
            {
                // The list is cleared rather than set to null; the prefix rebuilds it whenever it
                // is empty.
                Patch_PawnSkinColors_RandomSkinColorGene.SkinColorGenesInOrder?.Clear();
            }
        }
        [HarmonyPatch(typeof(PawnStyleItemChooser), "WantsToUseStyle")]
        internal static class Patch_PawnStyleItemChooser_WantsToUseStyle
        {
            /// <summary>
            /// Priority.Last runs this after other postfixes, so it sees their result.
            /// </summary>
            [HarmonyPriority(Priority.Last)]
            public static void Postfix(StyleItemDef styleItemDef, ref bool __result)
            {
                // A style that is already refused stays refused. This only removes hair from the
                // three official content packs whose setting is on; other style items pass through
                // unchanged.
                if (!__result)
                {
                    return;
                }
                if (styleItemDef is HairDef hairDef)
                {
                    __result = (!PawnStyleControlSettings.NoVanillaHair || hairDef.modContentPack.PackageId != "ludeon.rimworld") &&
                               (!PawnStyleControlSettings.NoRoyaltyHair || hairDef.modContentPack.PackageId != "ludeon.rimworld.royalty") &&
                               (!PawnStyleControlSettings.NoAnomalyHair || hairDef.modContentPack.PackageId != "ludeon.rimworld.anomaly");
                }
            }
        }

    }
}
