/*
 * Turns updater command-line arguments into a single UpdateData. The arguments come either as a
 * ready argv array or as one command string, which SplitCommandLine breaks at unquoted spaces.
 * Positions match those UpdateData.ToString writes: index 0 is never read, 1–6 must be present, 7
 * is skipped, and 8–15 are optional retry, flag, log, delay and downloader settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dial.Catalogues.Updater.Data
{
    internal class CommandLineDataParser : IUpdateDataParser
    {
        public string[] Arguments { get; private set; }

        /// <summary>
        /// Splitting happens now in the constructor, but Parse is a lazy iterator, so its argument
        /// checks run only when the result is enumerated.
        /// </summary>
        public static IEnumerable<UpdateData> Parse(string arguments)
        {
            return new CommandLineDataParser(arguments).Parse();
        }

        /// <summary>
        /// ToList runs Parse at once, so missing or empty arguments throw here rather than later.
        /// </summary>
        public static IList<UpdateData> Parse(string[] arguments)
        {
            return new CommandLineDataParser(arguments).Parse().ToList();
        }

        public CommandLineDataParser(string arguments)
        {
            Arguments = SplitCommandLine(arguments).ToArray();
        }

        public CommandLineDataParser(string[] arguments)
        {
            Arguments = arguments;
        }

        /// <summary>
        /// Splits at spaces outside double quotes, then trims each piece and strips one pair of
        /// enclosing quotes: x "a b" c gives x, a b, c. Each space outside quotes ends a piece, so
        /// two spaces in a row or a trailing space yield an empty string. The string from
        /// UpdateData.ToString ends with a space and so yields 17 pieces, the last one empty.
        /// </summary>
        public IEnumerable<string> SplitCommandLine(string commandLine)
        {
            bool inQuotes = false;
            return Split(commandLine, c =>
                       {
                           // The quote character toggles the state but stays in the piece;
                           // TrimMatchingQuotes removes it afterwards.
                           if (c == '\"')
                               inQuotes = !inQuotes;

                           return (!inQuotes && c == ' ');
                       })
                        .Select(arg => TrimMatchingQuotes(arg.Trim(), '\"'));
        }

        public static string TrimMatchingQuotes(string input, char quote)
        {
            // Removes only one pair, and only when both ends carry the quote; the length check
            // keeps a lone quote character as it is.
            if ((input.Length >= 2) && (input[0] == quote) && (input[input.Length - 1] == quote))
            {
                return input.Substring(1, input.Length - 2);
            }

            return input;
        }

        /// <summary>
        /// Yields the text between the characters the controller accepts and drops those
        /// characters. The remainder after the last one is always yielded, so an empty input gives
        /// one empty string.
        /// </summary>
        public static IEnumerable<string> Split(string str, Func<char, bool> controller)
        {
            int nextPiece = 0;

            for (int c = 0; c < str.Length; c++)
            {
                if (controller(str[c]))
                {
                    yield return str.Substring(nextPiece, c - nextPiece);
                    nextPiece = c + 1;
                }
            }

            yield return str.Substring(nextPiece);
        }

        public IEnumerable<UpdateData> Parse()
        {
            var data = new UpdateData();
            // Seven entries are needed because index 6 is the last required one.
            Guard.Against<ArgumentException>(Arguments.Length < 7, "Missing arguments");
            // Index 2, the startup arguments, may be empty; the other required entries throw
            // ArgumentException when null, empty or whitespace.
            Guard.CheckForNullOrEmpty(new [] { Arguments[1], Arguments[3], Arguments[4], Arguments[5], Arguments[6] });

            data.CatalogueExecutableFilename = Arguments[1];
            data.CatalogueStartupArguments = Arguments[2];
            data.CatalogueDatabaseLocation = Arguments[3];
            data.CatalogueUpdateLocation = Arguments[4];
            data.CatalogueUpdateInformationUrl = Arguments[5];
            data.CatalogueDatabaseUpdateIndexUrl = Arguments[6];

            if (Arguments.Length >= 9 && !string.IsNullOrEmpty(Arguments[8]))
            {
                int retries;
                // A value that is not an integer leaves retries at 0 rather than failing.
                int.TryParse(Arguments[8], out retries);
                data.NumberOfDownloadRetries = retries;
            }
            // Flags that are missing, "0" or non-numeric all read as false. Index 12 is handled
            // below as a string.
            data.SuppressUserRequestMessages = ParseBoolArgument(9);
            data.DeleteDownloadsAfterUpdate = ParseBoolArgument(10);
            data.DeleteBackupsAfterUpdate = ParseBoolArgument(11);
            data.CloseUpdaterAutomatically = ParseBoolArgument(13);

            if (Arguments.Length > 12)
            {
                data.ErrorLogFileName = Arguments[12];
            }
            if (Arguments.Length > 14)
            {
                int delayTime;
                if (!int.TryParse(Arguments[14], out delayTime))
                {
                    // The 4000 default applies only when index 14 exists but is not an integer;
                    // when index 14 is absent the delay stays 0.
                    delayTime = 4000;
                }
                data.DelayTimeBeforeUpdaterIsClosed = delayTime;
            }

            if (Arguments.Length > 15)
            {
                data.DownloaderClassName = Arguments[15];
            }

            // Exactly one UpdateData is yielded per parse.
            yield return data;
        }

        public bool ParseBoolArgument(int index)
        {
            bool parsedValue = false;
            int parsdInt;
            // Any integer other than 1, such as 2 or -1, also gives false.
            if (Arguments.Length > index && int.TryParse(Arguments[index], out parsdInt))
                parsedValue = (parsdInt == 1);

            return parsedValue;
        }
    }
}
