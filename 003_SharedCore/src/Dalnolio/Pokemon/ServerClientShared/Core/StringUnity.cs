/*
 * Measures a string's display width from each char's UTF-8 byte size: 1-byte chars count 1, 3-byte
 * chars such as CJK count 2, and others add nothing, so ab中 measures 4.
 */
using System.Text;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    public static class StringUnity
    {
        public static int GetStringLength(string name)
        {
            int length = 0;

            //根据字符个数得到字符长度
            foreach (char item in name)
            {
                //是否中文
                int itemLength = Encoding.UTF8.GetByteCount(item.ToString());
                if (itemLength == 3)
                {
                    length += 2;
                }
                //是否字母
                if (itemLength == 1)
                {
                    length ++;
                }
            }
            return length;
        }
    }
}
