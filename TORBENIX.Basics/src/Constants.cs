/*
 * Holds shared string constants: the display name of a default decoder filter and a help page
 * address.
 */
namespace TORBENIX.Basics {
    public sealed class Constants {
        public const string MainConceptDefaultFilterName = "MainConcept Decoder (default)";

        public const string ImgBunDownloadUrl =
            "http://help.example/hilfe/index.php?title=Hinweise_und_Fehlermeldungen#Es_muss_eine_Brenner-Schnittstelle_installiert_werden.";
    }
}
