using System;
using System.Text;

namespace Structure.LUMsearchManufFeatures.Features.MockupImpl
{
    /// <summary>
    /// Makes placeholder text of random words for the mockup providers.
    /// </summary>
    [Serializable]
    public class RandomTextGenerator
    {
        private static readonly string[] Words =
            {
                "lorem", "ipsum", "dolor", "sit", "amet", "consectetur", "adipiscing", "elit", "sed", "do",
                "eiusmod", "tempor", "incididunt", "ut", "labore", "et", "dolore", "magna", "aliqua", "enim"
            };

        private readonly Random _random;

        public RandomTextGenerator(Random random)
        {
            _random = random;
        }

        /// <summary>
        /// Between minWords and maxWords words; after each word but the last a comma follows with
        /// commaPercentage and a full stop with sentenceEndPercentage chance. Sentences start with a
        /// capital letter; a text with punctuation ends with a full stop.
        /// </summary>
        public string GenerateText(int minWords, int maxWords, int commaPercentage, int sentenceEndPercentage)
        {
            int wordCount = _random.Next(minWords, maxWords + 1);
            var text = new StringBuilder();
            bool sentenceStart = true;
            for (int i = 0; i < wordCount; i++)
            {
                string word = Words[_random.Next(Words.Length)];
                if (sentenceStart)
                {
                    word = char.ToUpper(word[0]) + word.Substring(1);
                    sentenceStart = false;
                }
                text.Append(word);

                if (i == wordCount - 1)
                {
                    break;
                }
                int chance = _random.Next(100);
                if (chance < sentenceEndPercentage)
                {
                    text.Append('.');
                    sentenceStart = true;
                }
                else if (chance < sentenceEndPercentage + commaPercentage)
                {
                    text.Append(',');
                }
                text.Append(' ');
            }
            if (wordCount > 0 && (commaPercentage > 0 || sentenceEndPercentage > 0))
            {
                text.Append('.');
            }
            return text.ToString();
        }
    }
}
