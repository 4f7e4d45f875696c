/*
 * Client-side view of one jewel socket or jewel item: the socket position, whether it is opened,
 * the jewel's item id, and the two templates looked up from that id. The private constructor
 * leaves the two static factories as the only way to build one. Both factories resolve the item
 * template by jewel id, then, only if that lookup gives a template, the jewel template named by
 * the item template's JewelId. Properties have private setters, so an instance does not change
 * once a factory returns it.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;


namespace Dalnolio.Pokemon.ClientLibrary.Core.Entities
{
    public class PlayerEquipmentJewel
    {
        //装备孔位
        private byte _position;
        //镶孔状态
        private bool _isOpened;
        //镶嵌的宝石id
        private string _jewelId;
        //宝石的道具数据
        private PokemonItemTemplate _itemTemplateData;
        //宝石的特征数据
        private JewelTemplate _jewelTemplateData;

        private PlayerEquipmentJewel()
        {
        }

        public byte Position { get => _position; private set => _position = value; }

        public bool IsOpened { get => _isOpened; private set => _isOpened = value; }

        public string JewelId { get => _jewelId; private set => _jewelId = value; }
        
        public PokemonItemTemplate ItemTemplateData { get => _itemTemplateData; private set => _itemTemplateData = value; }

        public JewelTemplate JewelTemplateData { get => _jewelTemplateData; private set => _jewelTemplateData = value; }

        /// <summary>
        /// Copies position, opened state and item id from the socket info. When the item template
        /// lookup gives null, JewelTemplateData is set to null too, so callers must check both
        /// template properties before use.
        /// </summary>
        public static PlayerEquipmentJewel ByPlayerEquipmentJewelInfo(PlayerEquipmentJewelInfo playerEquipmentJewelInfo)
        {
            var data = new PlayerEquipmentJewel();

            data.Position = playerEquipmentJewelInfo.Position;
            data.IsOpened = playerEquipmentJewelInfo.IsOpened;
            data.JewelId = playerEquipmentJewelInfo.JewelItemId;

            // 增加宝石的道具数据赋值
            data.ItemTemplateData = TemplateManager.Instance.FindTemplateFromCache<PokemonItemTemplate>(data.JewelId);
            if (data.ItemTemplateData != null)
            {
                // 增加宝石的特性数据赋值
                data.JewelTemplateData = TemplateManager.Instance.FindTemplateFromCache<JewelTemplate>(data.ItemTemplateData.JewelId);
            }
            else
            {
                data.JewelTemplateData = null;
            }

            return data;
        }

        /// <summary>
        /// Builds a view from an inventory item rather than a socket, so the position is always 0
        /// and the socket is reported as opened; the item's TemplateId serves as the jewel id.
        /// </summary>
        public static PlayerEquipmentJewel ByItemInfo(Item item)
        {
            var data = new PlayerEquipmentJewel();
           
            data.Position = 0;
            data.IsOpened = true;
            data.JewelId = item.TemplateId;

            // 增加宝石的道具数据赋值
            data.ItemTemplateData = TemplateManager.Instance.FindTemplateFromCache<PokemonItemTemplate>(data.JewelId);
            if (data.ItemTemplateData != null)
            {
                // 增加宝石的特性数据赋值
                data.JewelTemplateData = TemplateManager.Instance.FindTemplateFromCache<JewelTemplate>(data.ItemTemplateData.JewelId);
            }
            else
            {
                data.JewelTemplateData = null;
            }

            return data;
        }
    }
}
