// Stand-in for the game and Unity, which these machines lack: only what the mod and example/ call.
// The settings window is drawn as text, a line a widget.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using UnityEngine;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, MiddleCenter }

    /// <summary>
    /// All four arguments are ignored here, unlike Unity's Rect, which stores its position and
    /// size.
    /// </summary>
    public struct Rect { public Rect(float x, float y, float width, float height) { } }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1f, 1f, 1f);
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Max(0f, Math.Min(1f, t));
    }
}

namespace Verse
{
    public enum Gender { None, Male, Female }
    public enum GameFont { Small, Medium }

    public class Def
    {
        public string defName;
        public ModContentPack modContentPack;
    }
    public class GeneDef : Def
    {
        public Color? skinColorBase, skinColorOverride;
        public float selectionWeight = 1f, minMelanin;
    }
    public class BodyTypeDef : Def { }
    public class StyleItemDef : Def { public Gender styleGender; }
    public class HairDef : StyleItemDef { }
    public class Pawn { public RimWorld.Faction Faction; public Gender gender; }

    public class ModContentPack
    {
        public string PackageId { get; }
        public ModContentPack(string rootDir, string packageId)
        {
            PackageId = packageId;
            var keyed = Path.Combine(rootDir, "Languages", "English", "Keyed");
            if (Directory.Exists(keyed))
                foreach (var file in Directory.GetFiles(keyed, "*.xml"))
                    foreach (var entry in XElement.Load(file).Elements())
                        Translator.Keyed[entry.Name.LocalName] = entry.Value;
        }
    }

    public static class Translator
    {
        internal static Dictionary<string, string> Keyed = new Dictionary<string, string>();
        public static string Translate(this string key) => Keyed.TryGetValue(key, out var text) ? text : key;
        public static string TranslateSimple(this string key) => key.Translate();
        public static string Colorize(this string text, Color color) => $"<color=#{(int)(color.r * 255):x2}{(int)(color.g * 255):x2}{(int)(color.b * 255):x2}>{text}</color>";
    }

    public class ModSettings { public virtual void ExposeData() { } }

    public abstract class Mod
    {
        public static string ConfigFolder = "Config";
        readonly ModContentPack content;
        ModSettings settings;
        public Mod(ModContentPack content) { this.content = content; }
        string SettingsFile => Path.Combine(ConfigFolder, $"Mod_{content.PackageId}_{GetType().Name}.xml");
        /// <summary>
        /// This builds new settings and rereads the file on every call, unlike RimWorld, which
        /// keeps the first settings object and returns that same object afterwards.
        /// </summary>
        public T GetSettings<T>() where T : ModSettings, new()
        {
            settings = new T();
            if (File.Exists(SettingsFile)) Scribe_Values.Expose(settings, XElement.Load(SettingsFile), false);
            return (T)settings;
        }
        public void WriteSettings()
        {
            var node = new XElement("SettingsBlock");
            Scribe_Values.Expose(settings, node, true);
            Directory.CreateDirectory(ConfigFolder);
            node.Save(SettingsFile);
        }
        public virtual string SettingsCategory() => "";
        public virtual void DoSettingsWindowContents(Rect inRect) { }
    }

    public static class Scribe_Values
    {
        static XElement node;
        static bool saving;
        internal static void Expose(ModSettings settings, XElement node, bool saving)
        {
            Scribe_Values.node = node;
            Scribe_Values.saving = saving;
            settings.ExposeData();
        }
        /// <summary>
        /// When saving, this always writes the value, unlike RimWorld, which skips values equal to
        /// defaultValue; it also takes no forceSave argument.
        /// </summary>
        public static void Look<T>(ref T value, string label, T defaultValue = default)
        {
            if (saving) node.Add(new XElement(label, value));
            else value = node.Element(label) is XElement saved ? (T)Convert.ChangeType(saved.Value, typeof(T), CultureInfo.InvariantCulture) : defaultValue;
        }
    }

    public class Listing_Standard
    {
        // The game's input: a label clicks a button or checkbox, a number moves the slider; each is used once.
        public static List<string> Clicks = new List<string>();
        public void Begin(Rect rect) { }
        public void End() { }
        public void GapLine() => Console.WriteLine(new string('-', 40));
        public void Label(string label) => Console.WriteLine(label);
        public bool ButtonText(string label)
        {
            Console.WriteLine($"[{label}]");
            return Clicks.Remove(label);
        }
        public void CheckboxLabeled(string label, ref bool checkOn, string tooltip)
        {
            if (Clicks.Remove(label)) checkOn = !checkOn;
            Console.WriteLine((checkOn ? "[x] " : "[ ] ") + label);
        }
        public float SliderLabeled(string label, float value, float min, float max, float labelPct, string tooltip)
        {
            var number = Clicks.FirstOrDefault(click => float.TryParse(click, out _));
            if (Clicks.Remove(number)) value = Math.Max(min, Math.Min(max, float.Parse(number)));
            Console.WriteLine($"{label} ({min}..{max}: {value})");
            return value;
        }
    }

    public static class Text { public static GameFont Font; public static TextAnchor Anchor; }

    public static class Rand
    {
        static readonly Random random = new Random();
        public static float Value => (float)random.NextDouble();
    }

    public struct FloatRange
    {
        public float min, max;
        public FloatRange(float min, float max) { this.min = min; this.max = max; }
        public float RandomInRange => Mathf.Lerp(min, max, Rand.Value);
    }

    public static class GenCollection
    {
        public static bool TryRandomElementByWeight<T>(this IEnumerable<T> source, Func<T, float> weight, out T result)
        {
            var choices = source.Where(x => weight(x) > 0f).ToList();
            var roll = Rand.Value * choices.Sum(weight);
            result = choices.LastOrDefault();
            foreach (var choice in choices)
                if ((roll -= weight(choice)) < 0f) { result = choice; break; }
            return choices.Count > 0;
        }
        public static T RandomElementByWeight<T>(this IEnumerable<T> source, Func<T, float> weight)
        {
            source.TryRandomElementByWeight(weight, out var result);
            return result;
        }
    }
}

namespace Verse.Sound
{
    public class SoundDef : Def { }
    public static class SoundStarter
    {
        // The speaker: nothing to play here.
        public static void PlayOneShotOnCamera(this SoundDef soundDef) { }
    }
}

namespace Verse.Profile
{
    public static class MemoryUtility
    {
        // The game's world unload: nothing to free here.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ClearAllMapsAndWorld() { }
    }
}

namespace RimWorld
{
    using Verse;
    using Verse.Sound;

    public class FactionDef : Def { public FloatRange melaninRange; }
    public class Faction { public FactionDef def; }
    public static class SoundDefOf { public static SoundDef Tick_High = new SoundDef(); }

    public static class BodyTypeDefOf
    {
        public static BodyTypeDef Male = Named("Male"), Female = Named("Female"), Thin = Named("Thin"), Hulk = Named("Hulk"), Fat = Named("Fat");
        static BodyTypeDef Named(string defName) => new BodyTypeDef { defName = defName };
    }

    public static class PawnSkinColors
    {
        public static List<GeneDef> SkinColorGenesInOrder = new List<GeneDef>();
        public static GeneDef GetSkinColorGene(float melanin) => SkinColorGenesInOrder.LastOrDefault(gene => gene.minMelanin <= melanin) ?? SkinColorGenesInOrder.FirstOrDefault();
        public static bool IsDarkSkin(Color color) => color.r * 0.3f + color.g * 0.59f + color.b * 0.11f < 0.5f;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static GeneDef RandomSkinColorGene(Pawn pawn) => GetSkinColorGene(pawn.Faction?.def.melaninRange.RandomInRange ?? Rand.Value);
    }

    public static class PawnGenerator
    {
        /// <summary>
        /// The pawn is ignored and each of the five types is equally likely, unlike RimWorld, which
        /// weighs age, genes and backstory.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BodyTypeDef GetBodyTypeFor(Pawn pawn) => new[] { BodyTypeDefOf.Male, BodyTypeDefOf.Female, BodyTypeDefOf.Thin, BodyTypeDefOf.Hulk, BodyTypeDefOf.Fat }[(int)(Rand.Value * 5)];
    }

    public static class PawnStyleItemChooser
    {
        /// <summary>
        /// Only the style's gender is checked here, unlike RimWorld, which also weighs ideology and
        /// style settings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool WantsToUseStyle(Pawn pawn, StyleItemDef styleItemDef) => styleItemDef.styleGender == Gender.None || styleItemDef.styleGender == pawn.gender;
    }
}
