/*
 * Converts in both directions between BitArray and packed byte arrays.
 */
using System.Collections;

namespace WelraBex.Common;

public static class ArrayConverters
{
    public static byte[] BitArrayToByteArray(BitArray bits)
    {
        // 10 bits gives 9/8+1 = 2 bytes.
        byte[] ret = new byte[(bits.Length - 1) / 8 + 1];
        bits.CopyTo(ret, 0);
        return ret;
    }

    public static BitArray ByteArrayToBitArray(byte[] bytes) => new(bytes);
}
