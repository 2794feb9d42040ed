/*
 * Mod entry point: the constructor loads the saved settings into a static field and applies every
 * Harmony patch in this assembly, and the settings window is drawn by that settings object.
 */
using HarmonyLib;
using UnityEngine;
using Verse;

namespace PawnStyleControl
{
    public class PawnStyleControlMod : Mod
    {
        public static PawnStyleControlSettings Settings;

        public PawnStyleControlMod(ModContentPack content) : base(content)
        {
            Settings = base.GetSettings<PawnStyleControlSettings>();

            var harmony = new Harmony("com.PawnStyleControl.braletra");
            harmony.PatchAll();
        }

        public override string SettingsCategory()
        {
            return "Pawn Style Control";
        }

        public override void DoSettingsWindowContents(Rect inRect)
        {
            base.DoSettingsWindowContents(inRect);
            Settings.DoSettingsWindowContents(inRect);
        }
    }
}
