/*
 * Asset that lists one font localization file and any number of text localization files.
 */
using UnityEngine;

namespace Melbevia.Localization
{
    public class LocalizationConfig: ScriptableObject
    {
        public TextAsset fontLocalizationFile;
        public TextAsset[] textLocalizationFiles;
    }
}
