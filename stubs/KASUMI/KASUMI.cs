// Plain stand-in for KASUMI, the maker's decryption of its encrypted ("version 2") asset bundles:
// neither the key nor such a bundle is in the tree, so the bytes are left as they are.
public static class KASUMI
{
    public static void DecryptData(ref byte[] data)
    {
    }
}
