/*
 * Maps game values to display data: quality, rarity and attribute numbers become HSB shader
 * settings, colours, NGUI colour-tagged strings and localized names. It also provides helpers that
 * attach self-removing NGUI tweens and that switch sprites, buttons, colliders and effect objects
 * on or off. The methods share no state apart from the public static tips delay, so they can be
 * called in any order. Several of them build on each other: SetBorderColor feeds
 * GetBerryQualityHSB into SetTextureHSB, and the colour-string overloads reduce an RGB value to
 * the hex form.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Assets.Scripts.UI
{
    static class CommonUtility
    {
        /// <summary>
        /// Public, static and not readonly, so a change made by any caller is seen by every other
        /// reader; it starts at 0.07.
        /// </summary>
        public static float TipsWaitForSeconds = 0.07f;

        /// <summary>
        /// Quality levels 1 to 6 each map to a fixed hue, saturation and brightness triple; 5 and 6
        /// give the same value, and any other level falls to the default triple.
        /// </summary>
        public static HSB GetGachaHSB(int qua)
        {
            switch (qua)
            {
                case 1:
                    return new HSB(0,0.35f,2f);
                case 2:
                    return new HSB(295,1f,1f);
                case 3:
                    return new HSB(185,2f,0.65f);
                case 4:
                    return new HSB(155, 2f, 0.8f);
                case 5:
                    return new HSB(31, 2f,0.9f);
                case 6:
                    return new HSB(31, 2f, 0.9f);
                default:
                    return new HSB(0,0.6f,2f);
            }
        }

        /// <summary>
        /// Levels 1 and 6 and every unknown level all return HSB(0, 0, 0), so only levels 2 to 5
        /// differ from the zero triple.
        /// </summary>
        public static HSB GetDepotPMQualityHSB(int qua)
        {
            switch (qua)
            {
                case 1:
                    return new HSB(0, 0, 0);
                case 2:
                    return new HSB(269, 1f, 1.4f);
                case 3:
                    return new HSB(160, 1f, 1f);
                case 4:
                    return new HSB(69, 1f, 1f);
                case 5:
                    return new HSB(335, 0.7f, 1f);
                case 6:
                    return new HSB(0, 0, 0);
                default:
                    return new HSB(0, 0, 0);
            }
        }

        /// <summary>
        /// SetBorderColor uses this table for every rarity below 6; for example, rarity 3 gives
        /// HSB(160, 1, 1) and rarity 0 gives the default zero triple.
        /// </summary>
        public static HSB GetBerryQualityHSB(int qua)
        {
            switch (qua)
            {
                case 1:
                    return new HSB(36, 0f, 1.6f);
                case 2:
                    return new HSB(269, 1f, 1.4f);
                case 3:
                    return new HSB(160, 1f, 1f);
                case 4:
                    return new HSB(95, 0.8f, 1f);
                case 5:
                    return new HSB(335, 0.7f, 1f);
                case 6:
                    return new HSB(0, 0, 0);
                default:
                    return new HSB(0, 0, 0);
            }
        }

        /// <summary>
        /// Attributes without a case leave the switch and reach the zero triple after it, rather
        /// than going through a default label.
        /// </summary>
        public static HSB GetHSB(PokemonAttributes attribute)
        {
            switch (attribute)
            {
                case PokemonAttributes.Fire:
                    return new HSB(0, 1.7f, 1f);

                case PokemonAttributes.Water:
                    return new HSB(152, 1f, 1);

                case PokemonAttributes.Grass:
                    return new HSB(244, 1f, 1);

                case PokemonAttributes.Light:
                    return new HSB(300, 1f, 1.2f);

                case PokemonAttributes.Darkness:
                    return new HSB(75, 0.9f, 0.9f);
            }

            return new HSB(0, 0, 0); 
        }

        /// <summary>
        /// Channels are 0 to 255 byte values divided by 255 into Unity's 0 to 1 range, so Fire's
        /// green of 47 becomes about 0.184; alpha is left at 1 and unknown attributes give white.
        /// </summary>
        public static Color GetColorByPokemonAttributes(PokemonAttributes attribute)
        {
            switch (attribute)
            {
                case PokemonAttributes.Fire:
                    return new Color(1.0f, 47.0f / 255.0f, 6.0f / 255.0f);
                case PokemonAttributes.Water:
                    return new Color(56.0f/255.0f, 153.0f / 255.0f, 248.0f / 255.0f);
                case PokemonAttributes.Grass:
                    return new Color(124.0f / 255.0f, 202.0f / 255.0f, 67.0f / 255.0f);
                case PokemonAttributes.Light:
                    return new Color(1.0f, 238.0f / 255.0f, 50.0f / 255.0f);
                case PokemonAttributes.Darkness:
                    return new Color(140.0f / 255.0f, 29.0f / 255.0f, 253.0f / 255.0f);
                default:
                    return new Color(1.0f,1.0f,1.0f);
            }
        }

        /// <summary>
        /// A byte extension, so it can be called as rarity.GetColorByRarity(); rarity 1 and any
        /// value outside 1 to 6 both return white.
        /// </summary>
        public static Color GetColorByRarity(this byte rarity)
        {
            switch (rarity)
            {
                case 1:
                    return new Color(1.0f, 1.0f, 1.0f);
                case 2:
                    return new Color(0f, 202.0f / 255.0f, 24.0f / 255.0f);
                case 3:
                    return new Color(6.0f / 255.0f, 177.0f / 255.0f, 241.0f / 255.0f);
                case 4:
                    return new Color(138.0f / 255.0f, 61.0f / 255.0f, 229.0f / 255.0f);
                case 5:
                    return new Color(1.0f, 153.0f/255.0f, 0.0f);
                case 6:
                    return new Color(242.0f / 255.0f, 216.0f / 255.0f, 0.0f);
                default:
                    return new Color(1.0f,1.0f,1.0f);
            }
        }

        /// <summary>
        /// Unknown attributes give a single space rather than an empty string, so a label still
        /// gets text.
        /// </summary>
        public static string GetPokemonAttribString(PokemonAttributes attribute)
        {
            switch (attribute)
            {
                case PokemonAttributes.Fire:
                    return "Fire";
                case PokemonAttributes.Water:
                    return "Water";
                case PokemonAttributes.Grass:
                    return "Grass";
                case PokemonAttributes.Light:
                    return "Light";
                case PokemonAttributes.Darkness:
                    return "Darkness";
                default:
                    return " ";
            }
        }

        /// <summary>
        /// Each attribute is turned into localized text through the I10N lookup; unknown values
        /// give a single space, unlike the empty string from GetFightAttributeName and
        /// GetEquipPartName.
        /// </summary>
        public static string GetPokemonAttribName(PokemonAttributes attribute)
        {
            switch (attribute)
            {
                case PokemonAttributes.Fire:
                    return I10N.Instance.GetI10NString("火");
                case PokemonAttributes.Water:
                    return I10N.Instance.GetI10NString("水");
                case PokemonAttributes.Grass:
                    return I10N.Instance.GetI10NString("草");
                case PokemonAttributes.Light:
                    return I10N.Instance.GetI10NString("光");
                case PokemonAttributes.Darkness:
                    return I10N.Instance.GetI10NString("暗");
                default:
                    return " ";
            }
        }

        /// <summary>
        /// Wraps the text in NGUI colour markup, with the colour code first and [-] closing it; for
        /// example, ("Hi", "FF0000") gives "[FF0000]Hi[-]".
        /// </summary>
        public static string GetColoredTextString(string text, string hexColor)
        {
            return string.Format("[{1}]{0}[-]", text, hexColor);
        }

        public static string GetColoredTextString(string text, byte r, byte g, byte b)
        {
            // Alpha is fixed at 255 and the overload below ignores it anyway, because only r, g
            // and b reach the hex string.
            return GetColoredTextString(text, new Color32(r, g, b, 255));
        }

        public static string GetColoredTextString(string text, Color32 color)
        {
            // X2 writes each channel as two upper-case hex digits, so (255, 8, 0) becomes
            // "FF0800", which matches the six-digit code that NGUI markup expects.
            string hexString = string.Format("{0:X2}{1:X2}{2:X2}", color.r, color.g, color.b);
            return GetColoredTextString(text, hexString);
        }

        public static string GetColoredTextString(string NormalText, string colorText, string color)
        {
            // NormalText is joined into the format string itself and stays uncoloured before the
            // tagged part, so any braces it contains are read as format items.
            return string.Format(NormalText+"[{1}]{0}[-]", colorText, color);
        }

        /// <summary>
        /// Every call adds a new TweenPosition component, so calling it twice on one object leaves
        /// two tweens on that object. The component destroys itself from onFinished, which means
        /// the returned reference must not be used after the tween has ended.
        /// </summary>
        public static TweenPosition AddTweenPosition(GameObject go, Vector3 from, Vector3 to, float delay, float duration, UITweener.Style style = UITweener.Style.Once)
        {
            TweenPosition tp = go.AddComponent<TweenPosition>();
            tp.from = from;
            tp.to = to;
            tp.style = UITweener.Style.Once;
            tp.delay = delay;
            tp.duration = duration;
            // This assignment overrides the Once set two lines above, so the style parameter is
            // the one that takes effect.
            tp.style = style;
            EventDelegate.Add(tp.onFinished, new EventDelegate.Callback(() =>
            {
                // Destroy the tween except 'loop' is set.
                UnityEngine.Object.Destroy(tp);
            }));

            return tp;
        }

        /// <summary>
        /// With bounce set, the easing becomes BounceOut; without it, the method keeps whatever
        /// default the new component has.
        /// </summary>
        public static TweenScale AddTweenScale(GameObject go, Vector3 from, Vector3 to, float delay, float duration, UITweener.Style style = UITweener.Style.Once, bool bounce = false)
        {
            TweenScale ts = go.AddComponent<TweenScale>();
            ts.from = from;
            ts.to = to;
            ts.style = style;
            ts.delay = delay;
            ts.duration = duration;
            if (bounce)
            {
                ts.method = UITweener.Method.BounceOut;
            }
            EventDelegate.Add(ts.onFinished, new EventDelegate.Callback(() =>
            {
                // Destroy the tween except 'loop' is set.
                UnityEngine.Object.Destroy(ts);
            }));

            return ts;
        }

        /// <summary>
        /// Works the same way as AddTweenPosition, but animates alpha between two floats; the
        /// caller's style replaces the Once set first.
        /// </summary>
        public static TweenAlpha AddTweenAlpha(GameObject go, float from, float to, float delay, float duration, UITweener.Style style = UITweener.Style.Once)
        {
            TweenAlpha ta = go.AddComponent<TweenAlpha>();
            ta.from = from;
            ta.to = to;
            ta.style = UITweener.Style.Once;
            ta.delay = delay;
            ta.duration = duration;
            ta.style = style;
            EventDelegate.Add(ta.onFinished, new EventDelegate.Callback(() =>
            {
                // Destroy the tween except 'loop' is set.
                UnityEngine.Object.Destroy(ta);
            }));

            return ta;
        }

       /// <summary>
       /// Takes no style parameter, so the tween always runs Once; it moves the object between the
       /// two transforms' positions rather than between fixed vectors.
       /// </summary>
       public static TweenTransform AddTweenTransform(GameObject go, Transform from, Transform to, float delay, float duration)
        {
            TweenTransform tt = go.AddComponent<TweenTransform>();
            tt.from = from;
            tt.to = to;
            tt.style = UITweener.Style.Once;
            tt.delay = delay;
            tt.duration = duration;
            EventDelegate.Add(tt.onFinished, new EventDelegate.Callback(() =>
            {
                // Destroy the tween except 'loop' is set.
                UnityEngine.Object.Destroy(tt);
            }));

            return tt;
        }

        /// <summary>
        /// Rotation values are Vector3 angles; as in the other helpers, the style parameter
        /// overwrites the Once assigned first.
        /// </summary>
        public static TweenRotation AddTweenRotation(GameObject go, Vector3 from, Vector3 to, float delay, float duration , UITweener.Style style = UITweener.Style.Once)
        {
            TweenRotation tt = go.AddComponent<TweenRotation>();
            tt.from = from;
            tt.to = to;
            tt.style = UITweener.Style.Once;
            tt.delay = delay;
            tt.duration = duration;
            tt.style = style;
            EventDelegate.Add(tt.onFinished, new EventDelegate.Callback(() =>
            {
                // Destroy the tween except 'loop' is set.
                UnityEngine.Object.Destroy(tt);
            }));

            return tt;
        }

        /// <summary>
        /// Enables the first num sprites and disables the rest. For example, with 5 sprites and num
        /// 3, indices 0 to 2 are on; a num of 0 or less turns all off, and a num of Count or more
        /// turns all on.
        /// </summary>
        public static void SetSpriteListEnable(List<UISprite> sprites, int num)
        {
            for (int i = 0; i < sprites.Count; i++)
            {
                sprites[i].enabled = i < num;
            }
        }

       /// <summary>
       /// Every call creates a new Material from the shader and replaces the texture's material, so
       /// the shader must expose _HueShift, _Sat and _Val for the HSB values to show.
       /// </summary>
       public static void SetTextureHSB(UITexture texture, Shader shader, HSB hsb)
        {
            // 底图材质
            Material material = new Material(shader);

            // 底图材质的Hue
            material.SetFloat("_HueShift", hsb.HValue);
            material.SetFloat("_Sat", hsb.SValue);
            material.SetFloat("_Val", hsb.BValue);

            // 设置图片材质
            texture.material = material;
        }

        //UIButton会多次调用这个函数, 将UIButton设置Active那的办法联合使用
        public static void SetUiButtonActive(UIButton btn, bool active)
        {
            // A null button is ignored; otherwise the component is enabled or disabled and its
            // colour state is changed at once (the true argument) to Normal or Disabled.
            if (btn != null)
            {
                btn.enabled = active;
                btn.SetState(active ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
            }
        }

        public static void SetUIBoxColliderActive(GameObject go, bool active)
        {
            // Objects without a BoxCollider are left unchanged, so this can be called on any UI
            // object.
            var box = go.GetComponent<BoxCollider>();
            if (box == null)
                return;
            box.enabled = active;
        }

        /// <summary>
        /// Each known fight attribute is looked up as a localization key; any other value leaves
        /// the result as an empty string.
        /// </summary>
        public static string GetFightAttributeName(FightAttributeTypes faTypes)
        {
            string attributeName = string.Empty;
            switch (faTypes)
            {
                case FightAttributeTypes.MaxHitPoin:
                    attributeName = I10N.Instance.GetI10NString("生命");
                    break;
                case FightAttributeTypes.PhyAttack:
                    attributeName = I10N.Instance.GetI10NString("物攻");
                    break;
                case FightAttributeTypes.PhyDefend:
                    attributeName = I10N.Instance.GetI10NString("物防");
                    break;
                case FightAttributeTypes.MagAttack:
                    attributeName = I10N.Instance.GetI10NString("魔攻");
                    break;
                case FightAttributeTypes.MagDefend:
                    attributeName = I10N.Instance.GetI10NString("魔防");
                    break;
                case FightAttributeTypes.Speed:
                    attributeName = I10N.Instance.GetI10NString("速度");
                    break;
                case FightAttributeTypes.Critical:
                    attributeName = I10N.Instance.GetI10NString("暴击");
                    break;
                case FightAttributeTypes.Tenacity:
                    attributeName = I10N.Instance.GetI10NString("抗暴");
                    break;
            }
            return attributeName;
        }

        /// <summary>
        /// Turns an equipment slot into its localized name through the I10N lookup; a slot without
        /// a case gives an empty string.
        /// </summary>
        public static string GetEquipPartName(PlayerEquipmentPart part)
        {
            string equipPartName = string.Empty;
            switch (part)
            {
                case PlayerEquipmentPart.Head:
                    equipPartName = I10N.Instance.GetI10NString("头盔");
                    break;
                case PlayerEquipmentPart.Hands:
                    equipPartName = I10N.Instance.GetI10NString("手套");
                    break;
                case PlayerEquipmentPart.Armor:
                    equipPartName = I10N.Instance.GetI10NString("胸甲");
                    break;
                case PlayerEquipmentPart.Wrist:
                    equipPartName = I10N.Instance.GetI10NString("腰带");
                    break;
                case PlayerEquipmentPart.Legs:
                    equipPartName = I10N.Instance.GetI10NString("裤子");
                    break;
                case PlayerEquipmentPart.Feet:
                    equipPartName = I10N.Instance.GetI10NString("鞋");
                    break;
                case PlayerEquipmentPart.Neck:
                    equipPartName = I10N.Instance.GetI10NString("项链");
                    break;
                case PlayerEquipmentPart.Finger:
                    equipPartName = I10N.Instance.GetI10NString("戒指");
                    break;
                case PlayerEquipmentPart.Weapon:
                    equipPartName = I10N.Instance.GetI10NString("主手武器");
                    break;
                case PlayerEquipmentPart.OffHandWeapon:
                    equipPartName = I10N.Instance.GetI10NString("副手武器");
                    break;
            }
            return equipPartName;
        }

        /// <summary>
        /// Everything is hidden first, so only one of the two borders stays visible. A rarity below
        /// 6 shows the texture, tinted from the berry quality table, and a rarity of 6 or more
        /// shows the sprite and its GameObject instead.
        /// </summary>
        public static void SetBorderColor(Shader shader, UITexture uiTexture, UISprite uiSprite, byte rarity)
        {
            GameObject go = uiSprite.gameObject;
            uiTexture.enabled = false;
            go.SetActive(false);
            uiSprite.enabled = false;

            if (rarity < 6)
            {
                uiTexture.enabled = true;
                HSB hsb = GetBerryQualityHSB(rarity);
                SetTextureHSB(uiTexture, shader, hsb);
            }
            else
            {
                go.SetActive(true);
                uiSprite.enabled = true;
            }
        }

        /// <summary>
        /// A show of false hides every child sprite, and equipment may then be null. A show of true
        /// requires equipment, and the table needs at least as many children as the equipment has
        /// jewel slots.
        /// </summary>
        public static void SetEquipDiamondInfo(UITable uiTable, bool show = false, PlayerEquipment equipment = null)
        {
            List<Transform> children = uiTable.GetChildList();
            // Hidden slots only disable their sprite and leave the GameObject active, so with
            // hideInactive off the table keeps their positions in the layout.
            uiTable.hideInactive = false;
            if (!show)
            {
                for (int i = 0; i < children.Count; i++)
                {
                    children[i].GetComponent<UISprite>().enabled = false;
                }
            }
            else
            {
                List<Transform> childTransforms = uiTable.GetChildList();
                var jewels = equipment.JewelList;
                // Slot i of JewelList is read with a byte key, so the slot index and the child
                // index stay matched one to one.
                for (int i = 0; i < jewels.Count; i++)
                {
                    var jewelInfo = equipment.JewelList[(byte)i];
                    UISprite diamond = childTransforms[i].GetComponent<UISprite>();
                    if (equipment.JewelList[(byte)i].IsOpened)
                    {
                        diamond.enabled = true;
                        // An opened slot with no jewel item id shows the empty socket sprite.
                        if (string.IsNullOrEmpty(jewelInfo.JewelItemId))
                        {
                            diamond.spriteName = "Icon_DMBlackBg";
                        }
                        else
                        {
                            // The item template gives a JewelId, which is then used to look up the
                            // jewel template whose Type chooses the icon.
                            var jewelItem = TemplateManager.Instance.FindTemplateFromCache<PokemonItemTemplate>(jewelInfo.JewelItemId);
                            var jewel = TemplateManager.Instance.FindTemplateFromCache<JewelTemplate>(jewelItem.JewelId);
                            // A jewel type without a case leaves the sprite name unchanged from
                            // its previous value.
                            switch (jewel.Type)
                            {
                                case JewelType.BlueDiamond:
                                    diamond.spriteName = "Icon_DMBlue";     //蓝钻石
                                    break;
                                case JewelType.GreenDiamond:
                                    diamond.spriteName = "Icon_DMGreen";    //绿钻石
                                    break;
                                case JewelType.RedDiamond:
                                    diamond.spriteName = "Icon_DMRed";      //红钻石
                                    break;
                                case JewelType.YellowDiamond:
                                    diamond.spriteName = "Icon_DMYellow";   //黄钻石
                                    break;
                                case JewelType.PinkDiamond:
                                    diamond.spriteName = "Icon_DMPink";     //粉钻石
                                    break;
                                case JewelType.PurpleDiamond:
                                    diamond.spriteName = "Icon_DMPurple";   //紫钻石
                                    break;
                                case JewelType.BrownDiamond:
                                    diamond.spriteName = "Icon_DMBrown";    //棕钻石
                                    break;
                                case JewelType.BlackDiamond:
                                    diamond.spriteName = "Icon_DMBlack";    //黑钻石
                                    break;
                            }
                        }
                    }
                    else
                    {
                        diamond.enabled = false;
                    }
                }
                // Reposition is called only in the show branch; hiding every sprite leaves the
                // table layout as it was.
                uiTable.Reposition();
            }
        }

        /// <summary>
        /// The serial number chooses which effects to show: 0 to 4 and 9 to 13 show neither, 5 to 8
        /// and 14 to 19 show only the first, and any other value, including negatives and 20 or
        /// more, shows both. For example, 16 turns on the first effect only.
        /// </summary>
        public static void SetPokemonEffect(int RaceSerialNumber,GameObject firstEff,GameObject secondEff)
        {
            if (RaceSerialNumber >= 0 && RaceSerialNumber <= 4)
            {
                firstEff.SetActive(false);
                secondEff.SetActive(false);
            }
            else if(RaceSerialNumber >= 5 && RaceSerialNumber <=8)
            {
                firstEff.SetActive(true);
                secondEff.SetActive(false);
            }
            else if(RaceSerialNumber >= 9 && RaceSerialNumber <=13)
            {
                firstEff.SetActive(false);
                secondEff.SetActive(false);
            }
            else if(RaceSerialNumber >= 14 && RaceSerialNumber <=19)
            {
                firstEff.SetActive(true);
                secondEff.SetActive(false);
            }
            else
            {
                firstEff.SetActive(true);
                secondEff.SetActive(true);
            }
        }

    }
}
