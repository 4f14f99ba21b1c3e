// Stand-in for the Acr.UserDialogs package (not served here): dialogs on the console, through the Print and Ask seams.
using System;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public static class UserDialogs
    {
        /// <summary>
        /// Every line that a stand-in shows goes through here (the console host may replace it).
        /// </summary>
        public static Action<string> Print = Console.WriteLine;

        /// <summary>
        /// Every question of a stand-in goes through here: prompt text in, one answer line out
        /// (null when the input has ended).
        /// </summary>
        public static Func<string, Task<string>> Ask = async prompt =>
        {
            Print(prompt);
            return await Console.In.ReadLineAsync();
        };

        public static IUserDialogs Instance { get; set; } = new ConsoleUserDialogs();
    }
}
