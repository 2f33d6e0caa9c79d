/*
 * Maps icon ids to asset names and builds file names and folder paths for normal, compressed and
 * wide icon variants. One instance is created on the first Instance call and fills the fixed map
 * once. Every fetch method looks the id up in that map and, for an id it does not hold, falls back
 * to the name "activity_grey" with the same folder and suffix it would otherwise have applied.
 * Compressed variants append "_compressed" to the name, and no method adds a file extension.
 */
using System.Collections.Generic;

namespace common.Core
{
    class IconPathManager
    {
        private static IconPathManager instance;
        /// <summary>
        /// Keyed by icon id and filled only by SetupIconMap; the default string comparer makes
        /// lookups exact and case-sensitive.
        /// </summary>
        private Dictionary<string, string> IconMap;

        private IconPathManager()
        {
            SetupIconMap();
        }

        /// <summary>
        /// Created on first call; every later call returns the same instance.
        /// </summary>
        public static IconPathManager Instance()
        {
            if(instance == null)
            {
                instance = new IconPathManager();
            }
            return instance;
        }

        /// <summary>
        /// Returns the bare name with no folder. A null iconId throws from ContainsKey instead of
        /// falling back.
        /// </summary>
        public string FetchIconFilename(string iconId)
        {
            if (!IconMap.ContainsKey(iconId))
            {
                return "activity_grey";
            }

            return IconMap[iconId];
        }

        /// <summary>
        /// Example: the id mapped to "activity_bad" gives "activity_bad_compressed"; an unknown id
        /// gives "activity_grey_compressed".
        /// </summary>
        public string FetchIconFilenameCompressed(string iconId)
        {
            if (!IconMap.ContainsKey(iconId))
            {
                return "activity_grey_compressed";
            }

            return IconMap[iconId]+"_compressed";
        }

        /// <summary>
        /// The folder is prefixed to the same name FetchIconFilename returns, e.g.
        /// "ActivityIcons/activity_skole" for the id mapped to activity_skole.
        /// </summary>
        public string FetchIconPath(string iconId)
        {
            string BasePath = "ActivityIcons/";

            if (!IconMap.ContainsKey(iconId))
            {
                return BasePath + "activity_grey";
            }

            return BasePath + IconMap[iconId];
        }

        /// <summary>
        /// Folder first, suffix last: an unknown id yields
        /// "ActivityIcons/activity_grey_compressed".
        /// </summary>
        public string FetchIconPathCompressed(string iconId)
        {
            string BasePath = "ActivityIcons/";

            if (!IconMap.ContainsKey(iconId))
            {
                return BasePath + "activity_grey_compressed";
            }

            return BasePath + IconMap[iconId] + "_compressed";
        }

        /// <summary>
        /// Uses the separate "ActivityIconsWide/" folder with the same names; there is no
        /// compressed wide variant, and GetAllIconPaths does not list wide paths.
        /// </summary>
        public string FetchWideIconPath(string iconId)
        {
            string BasePath = "ActivityIconsWide/";

            if (!IconMap.ContainsKey(iconId))
            {
                return BasePath + "activity_grey";
            }

            return BasePath + IconMap[iconId];
        }

        /// <summary>
        /// A duplicate key in this initializer would throw ArgumentException when the instance is
        /// first created. The first entry maps the default icon id to the same name the fallbacks
        /// use, so that id and unknown ids resolve to one asset.
        /// </summary>
        private void SetupIconMap()
        {
            IconMap = new Dictionary<string, string>()
            {
                // Default icon
                { "93f7c4dd-c2ab-4977-9dbd-e74d45df8c17", "activity_grey" },

                { "170f2a30-177d-4b41-b94e-c45b6aa4624a", "activity_afstedtil" },
                { "7d7739a1-5e70-449d-84c8-0d9bcfd52b72", "activity_aftensmad" },
                { "811d6d97-2681-4d36-a357-f9512b04d9ac", "activity_bad" },
                { "67f0c7aa-f412-4489-9fbb-a3b2734eb915", "activity_ballet" },
                { "56e5bcbe-59c5-4a5a-947f-a612797d8bfe", "activity_basket" },
                { "715514b2-ee7a-4ce1-ab89-80e912ce8848", "activity_bedstefar" },
                { "7ceca786-4184-4317-b52c-906e9fa22ad5", "activity_bedstemor" },
                { "53fcdf19-745b-4681-abe2-ad9e39451242", "activity_bordfodbold" },
                { "f8c6a622-8766-4290-b6a1-405fe241624c", "activity_boerstetaender" },
                { "02a21080-e3b1-4427-a478-3b6ff80b947e", "activity_computer" },
                { "c7a81e2d-6698-490c-91a4-0e13121f8a3e", "activity_cykle" },
                { "30cfaf8b-dcfc-4a11-9cd5-6bb3a9749ec5", "activity_dansk" },
                { "24227a01-2c59-4cca-9154-404cb62afa0d", "activity_engelsk" },
                { "f73e5295-9512-4e9a-bf4b-ac3b502c6b73", "activity_familietid" },
                { "a70a34c8-888e-45ab-b05b-95274c9667fa", "activity_ferie" },
                { "97a38e1e-15a9-4abb-bc76-6319065b4726", "activity_film" },
                { "0f6399f4-fcf8-40c2-9fad-9eb3b873ba58", "activity_fodbold" },
                { "d25c899b-c2ca-449c-89d6-ecd83f025a7c", "activity_foraeldreskift" },
                { "9b8b6f68-2c14-4d83-92a9-0ed237c6fa4d", "activity_frisoer" },
                { "4519f10c-5211-4614-b09b-3753f9ace7ee", "activity_fritid" },
                { "148ef0ca-dd25-484d-81e8-d555d598f414", "activity_frokost" },
                { "3cf451df-6a23-4ff9-a523-1ff3bfa84060", "activity_gaaiseng" },
                { "9403c7ea-9ab6-4c6b-b1ea-368fa0ab8b3c", "activity_gaaturmedhund" },
                { "a3a4761d-9b8c-4aac-be3a-50b7bc3dfa9b", "activity_handle" },
                { "bc09c1f5-e66c-4eb7-9e54-5cac9b30ca63", "activity_hest" },
                { "3cb14023-bf7a-4278-8118-7b907856c518", "activity_hygge" },
                { "ddc40c31-3d29-414c-9c24-3a9be5a6c308", "activity_idraet" },
                { "e19eaf4e-5387-41e1-b6bc-e14c2dedfc56", "activity_laege" },
                { "98430e32-865b-4894-a437-78d6357d1ffd", "activity_lavelektier" },
                { "890aa02e-8be4-417b-8818-883acd189642", "activity_lege" },
                { "78f98082-223a-4a2c-b468-9a3c5b849cd7", "activity_legemedkat" },
                { "fa13604c-5610-453b-a3c4-1e61ddd38f99", "activity_lejr" },
                { "e82b39c9-4d4c-48f5-8e66-d40095bd772a", "activity_matematik" },
                { "1114fde5-b1e2-491e-a747-a2090bc38796", "activity_mellemmaaltid" },
                { "37427b3c-a35a-443a-83fb-97aae5c75c08", "activity_morgenmad" },
                { "00e45fb5-4716-4a0c-845e-11b8220fb9e4", "activity_musik" },
                { "675f70d9-07ed-46d2-a345-381ef47a1cff", "activity_pakkeskoletaske" },
                { "416b2a31-2a9c-4252-9431-cdb598fcd99e", "activity_redeseng" },
                { "d42c60bc-f9ec-4623-997a-8ccab9a2f0e5", "activity_ryddeop" },
                { "42597c79-e150-4e4f-9c67-54419abebdf3", "activity_sang" },
                { "4ebaa874-2585-4543-a63e-7d45cae1894c", "activity_skak" },
                { "50fca013-06c8-43ae-9c57-2ba7d170d70c", "activity_skole" },
                { "7425bb9a-a4f5-4539-9d90-08bbf4e77726", "activity_skolebus" },
                { "edade8fb-6dac-4838-84d3-78675ad84116", "activity_slik" },
                { "ec71a87d-1c86-4503-bf00-18dadf89dfe8", "activity_snack" },
                { "e91d2379-03df-412f-bdf1-44316f030673", "activity_snakke" },

                { "cba23c00-1474-485e-ba9d-0e70256c4b88", "activity_spille_lege" },
                { "2c428cdb-d1fe-4f5c-a244-fb99241e5195", "activity_staaop" },
                { "808e7c45-c596-4cab-9af2-a1249a0cc4ae", "activity_staaop1" },
                { "1eb1eb38-159d-4f69-9a36-4a2f2713fc82", "activity_svoemning" },
                { "7ec3160b-1946-47e7-95f4-eecdf40f8ac5", "activity_tagepille" },
                { "d7af0886-e553-4c1b-9a92-f92525252df5", "activity_tagetoejpaa" },
                { "f6e9e333-1b3a-483d-9a4d-8a1af5d7aeeb", "activity_tagetoejpaa2" },
                { "34d35fc6-1c93-4d8a-9dce-7a65f7e40be1", "activity_tandlaege" },
                { "68ee13e9-593a-433c-9fd5-913a3ddd8aa3", "activity_toilet" },
                { "e21e398f-24eb-4ae2-a3ea-185ee7567ce3", "activity_vaelgetoej" },

                { "f0984c80-be4f-489c-852b-c78ad5506a26", "activity_vollyball" }
            };
        }

        /// <summary>
        /// True also for the default icon's id, since it is a key like any other.
        /// </summary>
        public bool IconStoredLocally(string iconId)
        {
            return IconMap.ContainsKey(iconId);
        }

        /// <summary>
        /// Fetch all icon paths, normal and compressed.
        /// </summary>
        public List<string> GetAllIconPaths()
        {
            // The list holds two paths per map entry, normal then compressed for each id, so N
            // entries give 2N paths; the order of ids follows dictionary enumeration.
            List<string> paths = new List<string>();
            foreach(string iconId in IconMap.Keys)
            {
                // Each path is built by the fetch methods, so it follows the same folder and
                // suffix rules as a single lookup.
                paths.Add(FetchIconPath(iconId));
                paths.Add(FetchIconPathCompressed(iconId));
            }
            return paths;
        }

    }
}
