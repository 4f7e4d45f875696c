namespace Dalnolio.Pokemon.ClientLibrary.Core.Definations
{
    /// <summary>
    /// Holds one payment request. Every value is fixed in the constructor and exposed through
    /// getters only, so an instance never changes after it is built.
    /// </summary>
    public class PayParams
    {
        private int _amount;

        private string _orderId;
        private string _roleId;
        private string _roleName;
        private int _roleLevel;
        private string _notifyUrl;
        private string _productId;
        private string _productName;
        private int _productCount;
        private string _serverId;
        private string _serverName;
        private string _guildName;
        private int _balance;
        private int _vipLevel;
        private string _paySecret;
        private float _exchangeRate;
        private string _customData;

        private string _thirdPartyUid;

        private int _waresId;

        private string _submitTime;

        /// <summary>
        /// The parameter order differs from the field order. thirdPartyUid comes fifth, between
        /// roleName and roleLevel, and waresId and submitTime come last. Many neighbouring
        /// parameters are strings, so swapped arguments still compile and are stored without a
        /// check. Null values are kept exactly as passed.
        /// </summary>
        public PayParams(int amount, string orderId, string roleId, string roleName, string thirdPartyUid, int roleLevel, 
            string notifyUrl, string productId, string productName, int productCount, string serverId, string serverName, 
            string guildName, int balance, int vipLevel, string paySecret, float exchangeRate, string customData, int waresId, string submitTime)
        {
            _amount = amount;

            _orderId = orderId;
            _roleId = roleId;
            _roleName = roleName;
            _roleLevel = roleLevel;
            _notifyUrl = notifyUrl;
            _productId = productId;
            _productName = productName;
            _productCount = productCount;
            _serverId = serverId;
            _serverName = serverName;
            _guildName = guildName;
            _balance = balance;
            _vipLevel = vipLevel;
            _paySecret = paySecret;
            _exchangeRate = exchangeRate;
            _customData = customData;

            _thirdPartyUid = thirdPartyUid;
            _waresId = waresId;
            _submitTime = submitTime;
        }

        public string ThirdPartyUid
        {
            get
            {
                return _thirdPartyUid;
            }
        }

        public int Amount
        {
            get
            {
                return _amount;
            }
        }

        public string OrderId
        {
            get
            {
                return _orderId;
            }
        }

        public string RoleId
        {
            get
            {
                return _roleId;
            }
        }

        public string RoleName
        {
            get
            {
                return _roleName;
            }
        }

        public int RoleLevel
        {
            get
            {
                return _roleLevel;
            }
        }

        public string NotifyUrl
        {
            get
            {
                return _notifyUrl;
            }
        }

        public string ProductId
        {
            get
            {
                return _productId;
            }
        }

        public string ProductName
        {
            get
            {
                return _productName;
            }
        }

        public int ProductCount
        {
            get
            {
                return _productCount;
            }
        }

        public string ServerId
        {
            get
            {
                return _serverId;
            }
        }

        public string ServerName
        {
            get
            {
                return _serverName;
            }
        }

        public string GuildName
        {
            get
            {
                return _guildName;
            }
        }

        public int Balance
        {
            get
            {
                return _balance;
            }
        }

        public int VipLevel
        {
            get
            {
                return _vipLevel;
            }
        }

        public string PaySecret
        {
            get
            {
                return _paySecret;
            }
        }

        public float ExchangeRate
        {
            get
            {
                return _exchangeRate;
            }
        }

        public string CustomData
        {
            get
            {
                return _customData;
            }
        }

        public int WaresId
        {
            get
            {
                return _waresId;
            }
        }

        public string SubmitTime
        {
            get
            {
                return _submitTime;
            }
        }
    }
}
