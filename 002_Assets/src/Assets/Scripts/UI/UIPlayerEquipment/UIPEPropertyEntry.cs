/*
 * Displays one random equipment attribute as a selectable row and keeps UIPlayerEquRefresh's
 * shared selection dictionary in step with its toggle. UpdateData fills the label with the
 * attribute's name, its current value and the template's upper limit for that type. Each click
 * adds or removes the attribute under its type key and then has the refresh panel recompute its
 * cost label.
 */
using System;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Assets.Scripts.UI.UIPlayerEquipment
{
    internal class UIPEPropertyEntry : ExtendedMonoBehaviour
    {
        private PlayerEquipmentAttribute _playerEquipmentAttribute;

        public UILabel lblProperty;

        public UIToggle chkSelect;

        private void Awake()
        {
            UIEventListener.Get(chkSelect.gameObject).onClick = chkSelect_Click;
        }

        internal void UpdateData(PlayerEquipmentAttribute playerEquipmentAttribute)
        {
            _playerEquipmentAttribute = playerEquipmentAttribute;
            // The template comes from the refresh panel's current equipment, so that must be set
            // before UpdateData runs. The upper limit is read by indexing RandomAttributeLimits
            // with this attribute's type.
            var playerEquipmentTemplateData =
                SingletonMonoBehaviourBase<TemplateManager>.Instance.FindTemplateFromCache<PlayerEquipmentTemplate>(
                    UIPlayerEquRefresh.Instance.CurrentPlayerEquipment.TemplateId);

            lblProperty.text =
                string.Format(
                    _(
                        "[06b1f1]{0}加成 +{1}[-] [ff9900]最大值{2}[-]"),
                    SingletonMonoBehaviourBase<GameManager>.Instance.PlayerEquipmentLogic
                        .GetAttrNameByEquipmentAttributeType(playerEquipmentAttribute.Type),
                    playerEquipmentAttribute.BaseAttributeValue,
                    playerEquipmentTemplateData.RandomAttributeLimits[playerEquipmentAttribute.Type].UpperLimit);
        }

        private void chkSelect_Click(UnityEngine.GameObject go)
        {
            if (chkSelect.value)
            {
                UIPlayerEquRefresh.Instance.SelectedPlayerEquipmentAttribute.Add(_playerEquipmentAttribute.Type, _playerEquipmentAttribute);
            }
            else
            {
                // Removal is guarded by ContainsKey, so unchecking a row that was never added
                // leaves the dictionary unchanged.
                if (UIPlayerEquRefresh.Instance.SelectedPlayerEquipmentAttribute.ContainsKey(_playerEquipmentAttribute.Type))
                {
                    UIPlayerEquRefresh.Instance.SelectedPlayerEquipmentAttribute.Remove(_playerEquipmentAttribute.Type);
                }
            }

            // The cost label is recomputed after every click, whether the row was added or
            // removed.
            UIPlayerEquRefresh.Instance.UpdateCostLabel(false);
        }
    }
}
