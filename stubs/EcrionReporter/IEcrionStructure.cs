// Stand-in for the maker's EcrionReporter: the data a data sheet is rendered from.
using System.Collections.Generic;
using Structure;

namespace EcrionReporter
{
    public interface IEcrionStructure
    {
        /// <summary>A named text the stylesheet shows; assigning a name again replaces it.</summary>
        void AssignText(string name, string text);

        /// <summary>A named picture (PNG, JPEG or SVG bytes) the stylesheet shows.</summary>
        void AssignPicture(string name, byte[] picture);

        void AssignArticleList(string name, List<Article> articles, int lcid);

        void AssignLampList(string name, List<LampGeometry> lamps, int lcid);

        /// <summary>Writes the PDF named in the settings.</summary>
        void Render();

        void DeleteTempFiles();
    }
}
