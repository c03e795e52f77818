/*
 * Shows a short animated kill banner with an icon, a progress spike and a translated caption for a
 * kill combo. Initialize builds per-race lookups from the inspector-set ComboInfo entries and
 * hooks the alpha tween's finish to MarkVisible(false, false). Combo picks one ComboInfo in
 * priority order: assist, first blood, explosion, then a shot chosen by combo count with headshot
 * overrides. It then restarts both tweens. Race and first blood come from the network game only in
 * DeathMatch; other modes use the entries keyed by Human and never show first blood.
 */
using System.Linq;
using NetClient.Core;
using UnityEngine;

namespace Gui.Panels
{
    public class BattleComboPanel : BasePanel
    {
        /// <summary>
        /// Sprite name and translation key for one banner. An empty SpriteName leaves the previous
        /// icon, bar and caption in place, though the tweens still replay.
        /// </summary>
        [System.Serializable]
        public class ComboInfo
        {
            // ReSharper disable once InconsistentNaming
            public string SpriteName;
            // ReSharper disable once InconsistentNaming
            public string TextKey;
        }


        public TweenScale TweenScale;
        public TweenAlpha TweenAlpha;
        public UISprite IconSprite;
        public UIProgressBar SpikeProgressBar;
        public UILabel TextLabel;
       
        public float BaseScale;
        public float ScaleDeltaFactor;

        public ComboInfo HumanFirstBloodComboInfo;
        public ComboInfo AlienFirstBloodComboInfo;

        /// <summary>
        /// Kill banners indexed by combo count minus one; combos past the end reuse the last entry.
        /// </summary>
        public ComboInfo[] HumanKillComboInfoMas;
        public ComboInfo[] AlienKillComboInfoMas;

        public ComboInfo HumanHeadshotComboInfo;
        public ComboInfo AlienHeadshotComboInfo;

        public ComboInfo ExplosionComboInfo;
        public ComboInfo AssistComboInfo;
        
        private readonly System.Collections.Generic.Dictionary<NetPlayerRace, ComboInfo>
            _firstBloodComboInfoDictionary = new System.Collections.Generic.Dictionary<NetPlayerRace, ComboInfo>();

        private readonly System.Collections.Generic.Dictionary<NetPlayerRace, ComboInfo[]> _killComboInfoDictionary = new System.Collections.Generic.Dictionary<NetPlayerRace, ComboInfo[]>();

        private readonly System.Collections.Generic.Dictionary<NetPlayerRace, ComboInfo>
            _headshotComboInfoDictionary = new System.Collections.Generic.Dictionary<NetPlayerRace, ComboInfo>();



        public override void Initialize()
        {
            base.Initialize();

            // Each lookup is keyed by the local player's race and holds the other race's entry, so
            // an Alien player gets the Human set. Dictionary.Add throws on a duplicate key, so
            // Initialize must run only once per instance.
            _firstBloodComboInfoDictionary.Add(NetPlayerRace.Alien, HumanFirstBloodComboInfo);
            _firstBloodComboInfoDictionary.Add(NetPlayerRace.Human, AlienFirstBloodComboInfo);

            _killComboInfoDictionary.Add(NetPlayerRace.Alien, HumanKillComboInfoMas);
            _killComboInfoDictionary.Add(NetPlayerRace.Human, AlienKillComboInfoMas);

            _headshotComboInfoDictionary.Add(NetPlayerRace.Alien, HumanHeadshotComboInfo);
            _headshotComboInfoDictionary.Add(NetPlayerRace.Human, AlienHeadshotComboInfo);

            this.TweenAlpha.onFinished.Add(new EventDelegate(()=>MarkVisible(false, false)));
        }

        public void Combo(int combo, DamageType damageType, bool isHeadShoot, bool assist = false)
        {
            bool isFirstBlood = false;
            NetPlayerRace playerRace = NetPlayerRace.Human;
            if (MainController.GameMode == GameMode.DeathMatch)
            {
                playerRace = MainController.Instance.Network.Game.MyPlayer.Race;
                // First blood means no player in the last battle stats has any frags yet, that is,
                // the summed frags are zero or less.
                isFirstBlood = MainController.Instance.Network.Game.LastBattleStats.PlayerStats.Select(playerStat => playerStat.Frags).Sum() <= 0;
                // Unknown race has no lookup entry, so the method returns before marking the panel
                // visible or touching any widget.
                if (playerRace == NetPlayerRace.Unknown) return;
            }

            MarkVisible(true, false);

            string spriteName = string.Empty;
            string textKey = string.Empty;

            if (assist)
            {
                spriteName = AssistComboInfo.SpriteName;
                textKey = AssistComboInfo.TextKey;
            } 
            else if (isFirstBlood)
            {
                ComboInfo firstBloodInfo = _firstBloodComboInfoDictionary[playerRace];
                spriteName = firstBloodInfo.SpriteName;
                textKey = firstBloodInfo.TextKey;
            }
            else
            {
                ComboInfo killComboInfo = null;

                switch (damageType)
                {
                    case DamageType.EXPLOSION:
                        killComboInfo = ExplosionComboInfo;
                        spriteName = killComboInfo.SpriteName;
                        textKey = killComboInfo.TextKey;
                        break;
                    default: //shoot
                        {
                            ComboInfo[] killComboInfoMas = _killComboInfoDictionary[playerRace];

                            ComboInfo headshotComboInfo = _headshotComboInfoDictionary[playerRace];

                            // Example with five entries: combo 3 gives index 2, combo 9 is clamped
                            // to 4, and combo 0 is clamped to 0.
                            killComboInfo = killComboInfoMas[Mathf.Clamp(combo - 1, 0, killComboInfoMas.Length - 1)];

                            spriteName = isHeadShoot ? headshotComboInfo.SpriteName : killComboInfo.SpriteName;
                            // A headshot always swaps the icon, but its caption replaces the kill
                            // caption only on the first kill of a combo.
                            textKey = (combo == 1 && isHeadShoot) ? headshotComboInfo.TextKey : killComboInfo.TextKey;

                            break;
                        }
                }
            }

            if (!string.IsNullOrEmpty(spriteName))
            {
                BaseGuiController.SetSprite(IconSprite, spriteName, 1.1f);

                // Combo 3 fills half the bar and combo 6 fills it.
                SpikeProgressBar.value = combo / 6f;

                TextLabel.text = Translator.Get(textKey);
            }

            // Combo 6 starts the pop from BaseScale. Combo 3 starts it from BaseScale minus half
            // of ScaleDeltaFactor, so lower combos start further from BaseScale.
            float currentScale = BaseScale + ScaleDeltaFactor * (combo / 6f - 1);
            this.TweenScale.from = new Vector3(currentScale,currentScale,currentScale);

            // Resetting before enabling replays both tweens from the start, even if a previous
            // banner is still animating.
            this.TweenScale.ResetToBeginning();
            this.TweenScale.enabled = true;

            this.TweenAlpha.ResetToBeginning();
            this.TweenAlpha.enabled = true;
        }
    }
}
