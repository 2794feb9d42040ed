/*
 * Runs the mod's settings and Harmony patches against the stubbed game. The static constructor
 * writes a saved settings file into a temporary config folder, builds the mod, records what it
 * loaded, and patches the test assembly, which includes the GamePick prefix that fixes the game's
 * body type pick. DrawWindow feeds scripted clicks to the text-drawn settings window and captures
 * its console output. The other tests set the static settings directly, call the patched game
 * methods, and check what comes back.
 */
using System.Xml.Linq;
using HarmonyLib;
using PawnStyleControl;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.Profile;
using Xunit;
using static PawnStyleControl.PawnStyleControlSettings;
using static RimWorld.BodyTypeDefOf;

// Settings and patches are static: one mod, and one class so that the tests run one at a time.
public class ModTests
{
    /// <summary>
    /// Four folders up from the test binaries is the repository root, where the English Keyed file
    /// is read from.
    /// </summary>
    static readonly string Root = Path.GetFullPath("../../../..", AppContext.BaseDirectory);
    static readonly PawnStyleControlMod TheMod;
    static readonly (int, bool, bool, bool) Loaded;

    static ModTests()
    {
        // This must be set before the mod is built: the stub reads the file named
        // Mod_{PackageId}_{type name}.xml in this folder, so the name written below has to match
        // that pattern exactly.
        Mod.ConfigFolder = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(Mod.ConfigFolder, "Mod_braletra.PawnStyleControl_PawnStyleControlMod.xml"),
            "<SettingsBlock><SkinColorCtrl>80</SkinColorCtrl><NoVanillaHair>false</NoVanillaHair></SettingsBlock>");
        (NoBodyType_Fat, NoRoyaltyHair) = (true, false);
        TheMod = new PawnStyleControlMod(new ModContentPack(Root, "braletra.PawnStyleControl"));
        Loaded = (SkinColorCtrl, NoVanillaHair, NoBodyType_Fat, NoRoyaltyHair);
        // PatchAll with no argument scans the calling assembly, so this applies GamePick.
        new Harmony("tests").PatchAll();
    }

    // The game's own pick of a body type, which the mod's postfix then sees.
    [HarmonyPatch(typeof(PawnGenerator), "GetBodyTypeFor")]
    static class GamePick
    {
        public static BodyTypeDef Body;
        /// <summary>
        /// Returning false skips the stub's random pick, so each test chooses the game's answer;
        /// Harmony still runs postfixes on this result.
        /// </summary>
        static bool Prefix(ref BodyTypeDef __result) { __result = Body; return false; }
    }

    static List<GeneDef> UseGenes()
    {
        // There are five genes, with minMelanin 0, 0.2, 0.4, 0.6 and 0.8 and shades from white
        // down to 0.2 grey; gene 2, for example, has minMelanin 0.4 and colour 0.6.
        PawnSkinColors.SkinColorGenesInOrder = Enumerable.Range(0, 5).Select(i => new GeneDef { skinColorBase = new Color(1f - i / 5f, 1f - i / 5f, 1f - i / 5f), minMelanin = i / 5f }).ToList();
        // The world unload drops the mod's cached gene list (see
        // SkinCacheIsRebuiltOnlyAfterWorldUnload); without it the cache from an earlier test would
        // keep serving old genes.
        MemoryUtility.ClearAllMapsAndWorld();
        return PawnSkinColors.SkinColorGenesInOrder;
    }

    static string DrawWindow(params string[] clicks)
    {
        var output = new StringWriter();
        Console.SetOut(output);
        // Clicks that match no widget stay in the list and are ignored.
        Listing_Standard.Clicks = clicks.ToList();
        TheMod.DoSettingsWindowContents(new Rect());
        return output.ToString();
    }

    [Fact]
    public void StartLoadsSavedSettingsAndDefaultsForMissingKeys() => Assert.Equal((80, false, false, true), Loaded);

    [Fact]
    public void WrittenSettingsComeBack()
    {
        Reset();
        // "25" reaches the slider because SliderLabeled takes the first click that parses as a
        // number.
        DrawWindow("25", "NoBodyType_Hulk".Translate(), "NoAnomalyHair".Translate());
        TheMod.WriteSettings();
        // The static settings are cleared here, so the values asserted next can only come from the
        // written file.
        Reset();
        TheMod.GetSettings<PawnStyleControlSettings>();
        Assert.Equal((25, true, false), (SkinColorCtrl, NoBodyType_Hulk, NoAnomalyHair));
    }

    [Fact]
    public void WindowShowsStringsAndChangesSettings()
    {
        Reset();
        var shown = DrawWindow("NoBodyType_Fat".Translate(), "75");
        Assert.Equal("Pawn Style Control", TheMod.SettingsCategory());
        Assert.Equal((true, 75), (NoBodyType_Fat, SkinColorCtrl));
        // Each key in the English file must appear only in translated form; Translate returns the
        // bare key when no text was loaded for it.
        foreach (var key in XElement.Load(Path.Combine(Root, "Languages/English/Keyed/PawnStyleControl.xml")).Elements())
            Assert.DoesNotContain(key.Name.LocalName, shown);
    }

    [Fact]
    public void ResetButtonRestoresDefaults()
    {
        (SkinColorCtrl, NoBodyType_Fat, NoBodyType_Hulk, NoBodyType_Male, NoBodyType_Female) = (0, true, true, true, true);
        (NoVanillaHair, NoRoyaltyHair, NoAnomalyHair) = (false, false, false);
        DrawWindow("PawnStyleControlModReset".Translate());
        Assert.Equal((50, false, false, false, false), (SkinColorCtrl, NoBodyType_Fat, NoBodyType_Hulk, NoBodyType_Male, NoBodyType_Female));
        Assert.Equal((true, true, true), (NoVanillaHair, NoRoyaltyHair, NoAnomalyHair));
    }

    [Fact]
    public void SliderPullsFactionSkinAndFactionlessPawnsStayLight()
    {
        var genes = UseGenes();
        var member = new Pawn { Faction = new Faction { def = new FactionDef { melaninRange = new FloatRange(0.4f, 0.4f) } } };
        // The faction's melanin is fixed at 0.4, so slider 50 keeps gene 2 (minMelanin 0.4), while
        // 0 and 100 reach the lightest and darkest genes.
        foreach (var (slider, gene) in new[] { (100, 4), (0, 0), (50, 2), (75, 3) })
        {
            SkinColorCtrl = slider;
            Assert.Same(genes[gene], PawnSkinColors.RandomSkinColorGene(member));
        }
        // Over 50 draws, factionless pawns get only one of the three lightest genes.
        for (int i = 0; i < 50; i++)
            Assert.InRange(genes.IndexOf(PawnSkinColors.RandomSkinColorGene(new Pawn())), 0, 2);
        // With the light genes weighted zero, the pick must fall to gene 3 or 4, which shows that
        // selectionWeight is honoured.
        foreach (var gene in genes.Take(3)) gene.selectionWeight = 0f;
        Assert.InRange(genes.IndexOf(PawnSkinColors.RandomSkinColorGene(new Pawn())), 3, 4);
    }

    [Fact]
    public void SkinCacheIsRebuiltOnlyAfterWorldUnload()
    {
        var genes = UseGenes();
        PawnSkinColors.RandomSkinColorGene(new Pawn());
        var newGene = new GeneDef { skinColorBase = Color.white };
        // The replaced list stays unseen until the world unload below.
        PawnSkinColors.SkinColorGenesInOrder = new List<GeneDef> { newGene };
        Assert.Contains(PawnSkinColors.RandomSkinColorGene(new Pawn()), genes);
        MemoryUtility.ClearAllMapsAndWorld();
        Assert.Same(newGene, PawnSkinColors.RandomSkinColorGene(new Pawn()));
    }

    [Fact]
    public void BannedBodyTypesBecomeThinOrMale()
    {
        BodyTypeDef Pick(BodyTypeDef gamePick) { GamePick.Body = gamePick; return PawnGenerator.GetBodyTypeFor(new Pawn()); }
        Reset(); NoBodyType_Male = true; Assert.Same(Thin, Pick(Male));
        Reset(); NoBodyType_Female = true; Assert.Same(Thin, Pick(Female));
        Reset(); NoBodyType_Hulk = true; Assert.Same(Thin, Pick(Hulk));
        Reset(); NoBodyType_Fat = true; Assert.Same(Thin, Pick(Fat));
        Assert.Same(Hulk, Pick(Hulk));
        NoBodyType_Hulk = true;
        // With Fat and Hulk both banned, a Fat pick becomes either Male or Thin, and 60 draws are
        // expected to show both.
        Assert.Equal(new[] { Male, Thin }.ToHashSet(), Enumerable.Range(0, 60).Select(_ => Pick(Fat)).ToHashSet());
        NoBodyType_Male = true;
        Assert.All(Enumerable.Range(0, 60).Select(_ => Pick(Hulk)), body => Assert.Same(Thin, body));
    }

    [Fact]
    public void HairFlagsDropOnlyTheirOwnPack()
    {
        var pawn = new Pawn { gender = Gender.Male };
        // Six styles in order: vanilla, royalty and anomaly hair, third-party hair, a non-hair
        // style from the vanilla pack, and female-only hair for this male pawn.
        StyleItemDef[] styles = { Hair("ludeon.rimworld"), Hair("ludeon.rimworld.royalty"), Hair("ludeon.rimworld.anomaly"), Hair("someone.morehair"),
            new StyleItemDef { modContentPack = new ModContentPack("", "ludeon.rimworld") }, Hair("someone.morehair", Gender.Female) };
        HairDef Hair(string pack, Gender gender = Gender.None) => new HairDef { modContentPack = new ModContentPack("", pack), styleGender = gender };
        string Wants(bool vanilla, bool royalty, bool anomaly)
        {
            (NoVanillaHair, NoRoyaltyHair, NoAnomalyHair) = (vanilla, royalty, anomaly);
            return string.Concat(styles.Select(style => PawnStyleItemChooser.WantsToUseStyle(pawn, style) ? "+" : "-"));
        }
        // Each flag drops only its own pack's HairDef; the vanilla non-hair style keeps its plus,
        // and the female hair is refused by the stub's gender check.
        Assert.Equal("-++++-", Wants(true, false, false));
        Assert.Equal("+-+++-", Wants(false, true, false));
        Assert.Equal("++-++-", Wants(false, false, true));
        Assert.Equal("+++++-", Wants(false, false, false));
    }
}
