/*
 * Holds the mod's options as static fields, so the patches can read them without an instance, and
 * draws the settings page that edits them. ExposeData saves and loads the same fields, with
 * defaults that match the field initializers and Reset, which the page's button calls.
 */
using UnityEngine;
using Verse;
using RimWorld;
using Verse.Sound;

namespace PawnStyleControl
{
    public class PawnStyleControlSettings : ModSettings
    {
        /// <summary>
        /// The range is 0 to 100 and 50 is neutral. Above 50, faction pawns' melanin is pulled
        /// toward 1; below 50, toward 0. The pull grows linearly and is full at either end.
        /// </summary>
        public static int SkinColorCtrl = 50;
        public static bool NoBodyType_Fat = false;
        public static bool NoBodyType_Hulk = false;
        public static bool NoBodyType_Male = false;
        public static bool NoBodyType_Female = false;

        /// <summary>
        /// The hair bans default to on, unlike the body type bans.
        /// </summary>
        public static bool NoVanillaHair = true;
        public static bool NoRoyaltyHair = true;
        public static bool NoAnomalyHair = true;

        internal void DoSettingsWindowContents(Rect outerRect)
        {
            Text.Font = GameFont.Small;
            Listing_Standard listing = new Listing_Standard();
            listing.Begin(outerRect);

            // 添加 Reset 按钮
            if (listing.ButtonText("PawnStyleControlModReset".Translate()))
            {
                SoundDefOf.Tick_High.PlayOneShotOnCamera();

                Reset();
            }
            
            listing.GapLine();
            // The slider returns a float in 0.5 steps, which is truncated to an int. The label
            // shows the value divided by 100 with two decimals, so 75 reads as 0.75.
            SkinColorCtrl = (int)listing.SliderLabeled("SkinColorCtrl".TranslateSimple() + $"{SkinColorCtrl / 100f:F2}", SkinColorCtrl, 0, 100f, 0.5f, "SkinColorCtrlTips".TranslateSimple());
            listing.GapLine();

            listing.CheckboxLabeled("NoBodyType_Fat".Translate(), ref NoBodyType_Fat, null);
            listing.CheckboxLabeled("NoBodyType_Hulk".Translate(), ref NoBodyType_Hulk, null);
            listing.CheckboxLabeled("NoBodyType_Male".Translate(), ref NoBodyType_Male, null);
            listing.CheckboxLabeled("NoBodyType_Female".Translate(), ref NoBodyType_Female, null);

            listing.GapLine();

            listing.CheckboxLabeled("NoVanillaHair".Translate(), ref NoVanillaHair, null);
            listing.CheckboxLabeled("NoRoyaltyHair".Translate(), ref NoRoyaltyHair, null);
            listing.CheckboxLabeled("NoAnomalyHair".Translate(), ref NoAnomalyHair, null);

            listing.GapLine();

            // The anchor and font are saved before the centered red label and restored after it,
            // so drawing that follows is not left in that style.
            TextAnchor anchor = Text.Anchor;
            Text.Anchor = TextAnchor.MiddleCenter;
            Text.Font = GameFont.Medium;
            listing.Label("NoRestart".TranslateSimple().Colorize(new Color(0.6f, 0f, 0f)));
            Text.Anchor = anchor;
            Text.Font = GameFont.Small;
            listing.End();
        }

        public override void ExposeData()
        {
            base.ExposeData();
            // These defaults apply when a saved file lacks the key; the body type bans, which pass
            // no default, fall back to false.
            Scribe_Values.Look(ref SkinColorCtrl, "SkinColorCtrl", 50);
            Scribe_Values.Look(ref NoBodyType_Fat, "NoBodyType_Fat");
            Scribe_Values.Look(ref NoBodyType_Hulk, "NoBodyType_Hulk");
            Scribe_Values.Look(ref NoBodyType_Male, "NoBodyType_Male");
            Scribe_Values.Look(ref NoBodyType_Female, "NoBodyType_Female");

            Scribe_Values.Look(ref NoVanillaHair, "NoVanillaHair", true);
            Scribe_Values.Look(ref NoRoyaltyHair, "NoRoyaltyHair", true);
            Scribe_Values.Look(ref NoAnomalyHair, "NoAnomalyHair", true);
        }

        public static void Reset()
        {

            SkinColorCtrl = 50;
            NoBodyType_Fat = false;
            NoBodyType_Hulk = false;
            NoBodyType_Male = false;
            NoBodyType_Female = false;

            NoVanillaHair = true;
            NoRoyaltyHair = true;
            NoAnomalyHair = true;
        }
    }
}
