/*
 * Converts between the Culture enum and two text forms, culture names such as "de-de" and
 * three-letter config codes such as "deu", and keeps one UI culture per project.
 * getCultureFromText reads either form, and the two getText methods turn a culture back into one
 * form each. The per-project cultures live in a static map that getUiCulture and setUiCulture each
 * create on first use, so whichever runs first builds it. Both look up the project through
 * BrxResourceManagerProvider.getCurrentProject() at the time of the call, so a culture set while
 * one project is current is not seen while another is.
 */
using System;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxDataManagers
{
    /// <summary>
    /// Culture names and codes, and the UI culture held per project (keyed by
    /// BrxResourceManagerProvider.getCurrentProject()).
    /// </summary>
    public class BrxLocalisation
    {
        /// <summary>
        /// Static and shared by every caller; keyed by Projects values, with boxed Culture values.
        /// </summary>
        private static BrxMap UiCultures = null;

        /// <summary>
        /// Accepts a culture name such as "de-de" or a config code such as "deu", case-insensitive.
        /// Null or unknown text gives kInvalid, the empty string kFirst.
        /// </summary>
        public static Culture getCultureFromText(string text)
        {
            if (null == text)
                return Culture.kInvalid;
            // The true argument makes each comparison ignore case, so "DEU" and "De-De" match like
            // "deu" and "de-de".
            if (String.Compare(text, "", true) == 0 || String.Compare(text, "enu", true) == 0)
                return Culture.kFirst;
            if (String.Compare(text, "de-de", true) == 0 || String.Compare(text, "deu", true) == 0)
                return Culture.kGerman;
            if (String.Compare(text, "ru-ru", true) == 0 || String.Compare(text, "rus", true) == 0)
                return Culture.kRussian;
            if (String.Compare(text, "pl-pl", true) == 0 || String.Compare(text, "plk", true) == 0)
                return Culture.kPolish;
            if (String.Compare(text, "pt-br", true) == 0 || String.Compare(text, "ptb", true) == 0)
                return Culture.kBrazil;
            if (String.Compare(text, "fr-fr", true) == 0 || String.Compare(text, "fra", true) == 0)
                return Culture.kFrench;
            return Culture.kInvalid;
        }

        /// <summary>
        /// Gives the culture-name form; kFirst and kInvalid have no case here and fall through to
        /// the default.
        /// </summary>
        public static string getTextFromCulture(Culture culture)
        {
            switch (culture)
            {
                case Culture.kGerman: return "de-de";
                case Culture.kRussian: return "ru-ru";
                case Culture.kPolish: return "pl-pl";
                case Culture.kBrazil: return "pt-br";
                case Culture.kFrench: return "fr-fr";
            }
            return "";
        }

        public static string getTextForConfigFromCulture(Culture culture)
        {
            switch (culture)
            {
                // Unlike the name form, the config form has a code for kFirst.
                case Culture.kFirst: return "enu";
                case Culture.kGerman: return "deu";
                case Culture.kRussian: return "rus";
                case Culture.kPolish: return "plk";
                case Culture.kBrazil: return "ptb";
                case Culture.kFrench: return "fra";
            }
            return "";
        }

        /// <summary>
        /// kInvalid until setUiCulture has been called for the current project.
        /// </summary>
        public static Culture getUiCulture()
        {
            if (UiCultures == null)
                UiCultures = new BrxMap();
            // A null result means nothing has been set for the current project yet.
            object culture = UiCultures.getValue(BrxResourceManagerProvider.getCurrentProject());
            if (culture == null)
                return Culture.kInvalid;
            return (Culture)culture;
        }

        public static void setUiCulture(Culture culture)
        {
            if (UiCultures == null)
                UiCultures = new BrxMap();
            Projects project = BrxResourceManagerProvider.getCurrentProject();
            // Clears the project's earlier entry before adding the new one, so a repeated call
            // replaces the value.
            UiCultures.remove(project);
            UiCultures.add(project, culture);
        }
    }
}
