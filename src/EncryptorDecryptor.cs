/// <summary>
/// Encodes save data by combining each character with a key by XOR; the same call decodes it.
/// </summary>
public static class EncryptorDecryptor
{
    private const string cle = "Kunai";

    public static string EncryptDecrypt(string texte)
    {
        char[] resultat = new char[texte.Length];
        for (int i = 0; i < texte.Length; i++)
        {
            resultat[i] = (char)(texte[i] ^ cle[i % cle.Length]);
        }
        return new string(resultat);
    }
}
