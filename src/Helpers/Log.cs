/*
 * Shows text in the game's on-screen message log. Each overload builds an InformationMessage and
 * passes it to InformationManager.DisplayMessage, and the TextObject overloads convert to a string
 * and delegate to the string versions.
 */
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace RebellionCreateKingdom.Helpers
{
    public static class Log
    {
        public static Color CurrentColor = TextColor.White;

        public static void CommonMessage(string message)
        {
            InformationManager.DisplayMessage(new InformationMessage(message));
        }

        /// <summary>
        /// TextObject overloads call ToString first, so the text shown is the string the object
        /// resolves to at the moment of the call.
        /// </summary>
        public static void CommonMessage(TextObject message)
        {
            CommonMessage(message.ToString());
        }

        public static void CommonMessage(string message, Color color)
        {
            InformationManager.DisplayMessage(new InformationMessage(message, color));
        }

        public static void CommonMessage(TextObject message, Color color)
        {
            CommonMessage(message.ToString(), color);
        }

        public static void ErrorMessage(string message)
        {
            InformationManager.DisplayMessage(new InformationMessage(message, TextColor.Red));
        }

        public static void ErrorMessage(TextObject message)
        {
            ErrorMessage(message.ToString());
        }
        
        public static void StartMessage(TextObject message)
        {
            InformationManager.DisplayMessage(new InformationMessage(message.ToString(),TextColor.Green ));
        }

        /// <summary>
        /// Shows the exception message and then its stack trace as two separate red entries.
        /// </summary>
        public static void ShowAllErrorMessage(System.Exception e)
        {
            ErrorMessage(e.Message);
            ErrorMessage(e.StackTrace);
        }
    }
}
