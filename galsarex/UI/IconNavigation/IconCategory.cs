/*
 * Turns internal category keys into display names in Danish or English, and holds one category's
 * name together with its icons. CategoryNames picks the language from the app's language code.
 * Keys it does not recognise get numbered placeholder names from a counter that both languages
 * share. IconCategory compares two categories by their icon ids only, ignoring name and order.
 */
using System;
using System.Collections.Generic;
using common.Core;

namespace galsarex.UI.IconNavigation
{

    class CategoryNames
    {
        /// <summary>
        /// Counts unrecognised keys across both language lookups for the life of the process and is
        /// never reset, so placeholder numbers keep rising.
        /// </summary>
        private static int defaultCount = 0;

        /// <summary>
        /// Only the exact code "da" selects Danish; any other code, including a regional variant
        /// such as "da-DK", falls back to English.
        /// </summary>
        public static string GetTranslatedCategoryName(string name)
        {
            string languageCode = translation.AppResource.General_Language_Code;
            switch (languageCode)
            {
                case "da":
                    return GetDanishCategoryName(name);
                default:
                    return GetEnglishCategoryName(name);
            }
        }

        static string GetDanishCategoryName(string name)
        {
            switch (name)
            {
                case "user_icons":
                    return "Dine ikoner";
                case "animals":
                    return "Dyr";
                case "bathroom":
                    return "Badeværelse";
                case "celebrations":
                    return "Højtider";
                case "clothes":
                    return "Beklædning";
                case "entertainment":
                    return "Underholdning";
                case "flags":
                    return "Flag";
                case "food_drinks_shopping":
                    return "Mad & drikke";
                case "freetime":
                    return "Fritidsaktiviteter";
                case "health_medicine":
                    return "Sundhed og medicin";
                case "household":
                    return "Husholdning";
                case "nature":
                    return "Natur";
                case "people_family":
                    return "Familie & mennesker";
                case "places":
                    return "Steder";
                case "school_work":
                    return "Skole & arbejde";
                case "transportation":
                    return "Transport";
                case "travel":
                    return "Rejse & steder";
                // Each unrecognised key takes the next number: the first gets the bare label, the
                // second gets "Ny spændende kategori 2", and so on. Asking again for the same
                // unknown key yields a new number, not the earlier name.
                default:
                    defaultCount++;
                    if (defaultCount == 1)
                    {
                        return "Ny spændende kategori";
                    }

                    return "Ny spændende kategori " + defaultCount;
            }
        }

        static string GetEnglishCategoryName(string name)
        {
            switch (name)
            {
                case "user_icons":
                    return "Your icons";
                case "animals":
                    return "Animals";
                case "bathroom":
                    return "Bathroom";
                case "celebrations":
                    return "Celebration";
                case "clothes":
                    return "Clothes";
                case "entertainment":
                    return "Entertainment";
                case "flags":
                    return "Flags";
                case "food_drinks_shopping":
                    return "Foods & drinks";
                case "freetime":
                    return "Freetime";
                case "health_medicine":
                    return "Health & medicine";
                case "household":
                    return "Household";
                case "nature":
                    return "Nature";
                case "people_family":
                    return "Family & people";
                case "places":
                    return "Places";
                case "school_work":
                    return "School & work";
                case "transportation":
                    return "Transportation";
                case "travel":
                    return "Travel & places";
                // This branch shares defaultCount with the Danish lookup. After one unknown Danish
                // key, the next unknown English key is named "New exciting category 2".
                default:
                    defaultCount++;
                    if (defaultCount == 1)
                    {
                        return "New exciting category";
                    }

                    return "New exciting category " + defaultCount;
            }
        }
    }

    public class IconCategory
    {
        public List<DaltavioIcon> Icons { get; set; }
        public string CategoryName { get; set; }

        /// <summary>
        /// Writes a one-line summary to the console. A null icon list is reported separately so
        /// Count is never read on null.
        /// </summary>
        public void Print()
        {
            if (Icons == null)
            {
                Console.WriteLine("Printing IconCategory with name " + CategoryName + " and icons are null");
                return;
            }
            Console.WriteLine("Printing IconCategory with name " + CategoryName + " and number of icons are " + Icons.Count);
        }

        /// <summary>
        /// Two categories match when both icon lists are null, or when the lists have the same
        /// length and every icon id in other appears among this list's ids. CategoryName and order
        /// are not compared. For example, [a, b] against [b, a] gives true, while [a, b] against
        /// [a, c] returns false on c.
        /// </summary>
        public bool Equals(IconCategory other)
        {
            // Check for nulls
            if (Icons == null && other.Icons == null)
            {
                return true;
            }

            // If exactly one side is null the categories differ; past this line both lists are
            // non-null.
            if (Icons != null && other.Icons == null || Icons == null && other.Icons != null)
            {
                return false;
            }

            if (Icons.Count != other.Icons.Count)
            {
                return false;
            }

            // Collecting this list's ids in a set makes each membership check in the next loop a
            // hash lookup rather than a list scan.
            HashSet<string> iconIds = new HashSet<string>();
            foreach (DaltavioIcon icon in Icons)
            {
                iconIds.Add(icon.IconId);
            }

            foreach (DaltavioIcon icon in other.Icons)
            {
                if (!iconIds.Contains(icon.IconId))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
