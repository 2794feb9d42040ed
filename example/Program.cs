// The game's part, and no more: loads the mod from the project's root, draws its settings window with
// this run's clicks, makes pawns through the methods that the mod patches, then leaves the game.
using System.Xml.Linq;
using PawnStyleControl;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.Profile;

var packageId = XElement.Load("About/About.xml").Element("packageId").Value;
var mod = new PawnStyleControlMod(new ModContentPack(".", packageId));
Console.WriteLine(mod.SettingsCategory());
Listing_Standard.Clicks.AddRange(args);
mod.DoSettingsWindowContents(new Rect(0f, 0f, 900f, 700f));
mod.WriteSettings();

for (int i = 0; i < 5; i++) // Skin0 lightest, Skin4 darkest
{
    var tone = 1f - i / 5f;
    PawnSkinColors.SkinColorGenesInOrder.Add(new GeneDef { defName = $"Skin{i}", skinColorBase = new Color(tone, tone * 0.85f, tone * 0.7f), minMelanin = i / 5f });
}
var faction = new Faction { def = new FactionDef { melaninRange = new FloatRange(0.2f, 0.6f) } };
var hairs = new[] { ("Long", Gender.Female, "ludeon.rimworld"), ("Short", Gender.Male, "ludeon.rimworld"), ("Braided", Gender.None, "ludeon.rimworld.royalty"),
        ("Tangled", Gender.None, "ludeon.rimworld.anomaly"), ("Spiked", Gender.None, "someone.morehair") }
    .Select(hair => new HairDef { defName = $"{hair.Item1} ({hair.Item3})", styleGender = hair.Item2, modContentPack = new ModContentPack("Mods/" + hair.Item3, hair.Item3) }).ToList();

for (int i = 0; i < 8; i++)
{
    var pawn = new Pawn { Faction = i < 4 ? faction : null, gender = i % 2 == 0 ? Gender.Male : Gender.Female };
    var hair = hairs.Where(style => PawnStyleItemChooser.WantsToUseStyle(pawn, style)).Select(style => style.defName).DefaultIfEmpty("none");
    Console.WriteLine($"{pawn.gender}, {(pawn.Faction == null ? "no faction" : "faction")}: skin {PawnSkinColors.RandomSkinColorGene(pawn).defName}, "
        + $"body {PawnGenerator.GetBodyTypeFor(pawn).defName}, hair {string.Join(", ", hair)}");
}
MemoryUtility.ClearAllMapsAndWorld();
