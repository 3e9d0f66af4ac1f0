/*
 * Builds a sample catalogue end to end: Main creates the database file from the template, opens
 * one DBA connection, saves the manufacturer, then two pool lamps, then three luminaires, and
 * finally reads each luminaire back by the node id its save returned and prints it. The lamps must
 * be saved before the luminaires, because each luminaire's geometry tree holds the already saved
 * LampGeometry object, and one lamp object is shared by two luminaires. Every text goes through
 * SetTexts, so each name, number and description exists in the neutral language 0 and in both
 * translations. The connection is closed in a finally block even when a save throws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Structure;
using StructureEnums;
using Color = System.Drawing.Color;

namespace CatalogueExample
{
    /// <summary>
    /// The library's example: creates a catalogue database from the template and saves, through
    /// DBA, the manufacturer's information and three luminaires with lamps, equipments,
    /// photometry (LDT, one IES), a picture and texts in English (2057) and German (1031), then
    /// reads them back and prints what the catalogue will show.
    /// Usage: CatalogueExample.exe [path of the Catalogue.dxb to create, default .\Catalogue.dxb]
    /// </summary>
    internal static class Program
    {
        private const int English = 2057;
        private const int German = 1031;
        private const string ManufacturerName = "Example Lighting";

        private static int Main(string[] args)
        {
            // The path is made absolute first so GetDirectoryName gives a real folder even for the
            // bare default name; CreateDirectory does nothing if the folder already exists.
            string path = Path.GetFullPath(args.Length > 0 ? args[0] : "Catalogue.dxb");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The database file has to exist before the DBA below is built on the same path.
            Helper.CreateNewDatabaseFromTemplate(path, true);

            var dba = new DBA(path);
            // Everything after opening runs inside try, so CloseDBConnection in finally also runs
            // when a save or read throws; the exception then leaves Main without reaching return
            // 0.
            dba.OpenDBConnection();
            try
            {
                // The second argument is the transaction flag of SaveManufacturerInformation.
                dba.SaveManufacturerInformation(CreateManufacturerInfo(), true);

                // led20 is used by both downlights and led35 only by the panel; SaveLamp runs once
                // per lamp.
                LampGeometry led20 = SaveLamp(dba, "LED 20W", 2000, 20);
                LampGeometry led35 = SaveLamp(dba, "LED 35W", 3500, 35);
                // The list collects the node ids SaveSimpleLuminaire returns, in save order, for
                // the read back below.
                var ids = new List<int>
                {
                    SaveLuminaire(dba, "DL-100", "Downlight DL-100", "Einbaudownlight DL-100",
                        "Recessed LED downlight with a wide beam.", "LED-Einbaudownlight mit breiter Ausstrahlung.",
                        "Sample.ldt", led20, Color.SteelBlue),
                    SaveLuminaire(dba, "DL-200", "Downlight DL-200", "Einbaudownlight DL-200",
                        "Recessed LED downlight, IES photometry.", "LED-Einbaudownlight, Lichtverteilung als IES.",
                        "Sample.ies", led20, Color.DarkOrange),
                    SaveLuminaire(dba, "PL-300", "Panel PL-300", "Panel PL-300",
                        "Surface-mounted LED panel.", "Aufbau-LED-Panel.",
                        "Sample.ldt", led35, Color.SeaGreen)
                };

                Console.WriteLine("Catalogue database: " + path);
                // Name and URL are read in language 0 and the description in both translations, so
                // the output shows that the two were stored apart.
                foreach (ManufacturerInfo manufacturer in dba.GetManufacturerInfoList(true))
                {
                    Console.WriteLine("Manufacturer: " + manufacturer.GetName(0) + ", " + manufacturer.GetURL(0)
                        + ", " + manufacturer.GetDescription(English) + " / " + manufacturer.GetDescription(German));
                }
                foreach (int id in ids)
                {
                    // Each luminaire is reloaded from the database with language 0 instead of
                    // reusing the objects built above, so the printout reflects what was saved.
                    PrintLuminaire(dba.GetLuminaireUsingFileCache(id, 0));
                }
                Console.WriteLine();
                // GetLampList is asked for language 0, with the transaction flag set and fake
                // lamps left out.
                Console.WriteLine(dba.GetLuminaireTable().Rows.Count + " luminaires and "
                    + dba.GetLampList(0, true, false).Rows.Count + " lamps stored.");
            }
            finally
            {
                dba.CloseDBConnection();
            }
            return 0;
        }

        private static ManufacturerInfo CreateManufacturerInfo()
        {
            var manufacturer = new ManufacturerInfo();
            // The name is the same in all three languages; the logo below is stored for language 0
            // only.
            SetTexts(manufacturer.SetName, ManufacturerName, ManufacturerName, ManufacturerName);
            SetTexts(manufacturer.SetDescription, "Example luminaires", "Example luminaires", "Beispielleuchten");
            SetTexts(manufacturer.SetAdress, "1 Example Street, Exampletown", "1 Example Street, Exampletown", "Beispielstraße 1, Beispielstadt");
            SetTexts(manufacturer.SetURL, "http://127.0.0.1/", "http://127.0.0.1/", "http://127.0.0.1/");
            manufacturer.SetTranslationSavingMode(true);
            // DrawPicture marks its file as a picture; the two assignments below replace that with
            // the media category and the logo subtype.
            Structure.File logo = DrawPicture("LOGO", Color.Goldenrod);
            logo.FileCategory = (int)FileCategories.Media;
            logo.NodeSubType = (int)NodeSubTypes.ManImageLogo;
            manufacturer.SetLogo(0, logo);
            return manufacturer;
        }

        /// <summary>
        /// Lamps live in the lamp pool; luminaires only link them.
        /// </summary>
        private static LampGeometry SaveLamp(DBA dba, string name, double flux, double load)
        {
            // Flux and power come from the caller (2000 and 20 for the first lamp, 3500 and 35 for
            // the second); every other lamp value is the same for both lamps.
            var lamp = new LampGeometry
            {
                LampData = new LampDataObj
                {
                    Flux = flux, Power = load, ColorIndex = 80, CorrectionFactor = 1, LifeTime = 50000,
                    ColorTemperature = "3000K", Manufacturer = ManufacturerName
                }
            };
            SetTexts(lamp.SetName, name, name, name);
            SetTexts(lamp.SetLampColor, "3000K", "3000K", "3000K");
            lamp.SetTranslationSavingMode(true);
            dba.SaveLamp(lamp, true);
            // LinkOnly is set after the pool save, on the same object that is returned and later
            // placed in every luminaire using this lamp.
            lamp.LinkOnly = true;
            return lamp;
        }

        /// <summary>
        /// A luminaire: its shape, and a light-emitting surface holding the photometry with, below
        /// it, the equipment and its lamp.
        /// </summary>
        private static int SaveLuminaire(DBA dba, string number, string nameEnglish, string nameGerman,
            string descriptionEnglish, string descriptionGerman, string photometryFile, LampGeometry lamp, Color colour)
        {
            // With one lamp per equipment the total load is just that lamp's power, 20 for the
            // downlights and 35 for the panel.
            var equipment = new Equipment { NoLamps = 1, TotalLoad = lamp.LampData.Power, SortNo = 0 };
            // The tree saved below: the luminaire holds the shape geometry and a
            // light-emitting-surface combi, which holds the photometric surface and a child combi
            // with the equipment followed by its lamp.
            var lampCombi = new GeometryCombi();
            lampCombi.Geometries.Add(equipment);
            lampCombi.Geometries.Add(lamp);

            // The surface is 0.15 by 0.15 and carries the raw photometry file bytes read from
            // beside the executable.
            var surface = new PhotometricGeometry { LDC = ReadFile(photometryFile), SizeX = 0.15, SizeY = 0.15 };
            surface.SetName(0, "LEO");
            var leoCombi = new GeometryCombi();
            leoCombi.Geometries.Add(surface);
            leoCombi.GeometryCombis.Add(lampCombi);

            var shape = new Geometry
            {
                NodeType = (int)NodeTypes.Geometry, NodeSubType = (int)GeometrySubType.SHAPE, SizeX = 0.2, SizeY = 0.2, SizeZ = 0.1
            };

            // Mounting type 1 with a height of 2.8, which PrintLuminaire later shows in metres.
            var luminaire = new Article
            {
                InternalIdentifier = number,
                Manufacturer = ManufacturerName,
                Status = ProductStatusEnum.Live,
                Picture = DrawPicture(number, colour),
                MountingNode = new Mounting { MountingType = 1, MountingHeight = 2.8 }
            };
            luminaire.Geometries.Add(shape);
            luminaire.GeometryCombis.Add(leoCombi);
            SetTexts(luminaire.SetName, nameEnglish, nameEnglish, nameGerman);
            SetTexts(luminaire.SetNumber, number, number, number);
            SetTexts(luminaire.SetDescription, descriptionEnglish, descriptionEnglish, descriptionGerman);
            luminaire.SetTranslationSavingMode(true);
            // true is the newNode flag; the returned int is the node id Main reads the luminaire
            // back with.
            return dba.SaveSimpleLuminaire(luminaire, true);
        }

        /// <summary>
        /// Language 0 holds the text every list reads; 2057 and 1031 are its translations.
        /// </summary>
        private static void SetTexts(Action<int, string> set, string neutral, string english, string german)
        {
            set(0, neutral);
            set(English, english);
            set(German, german);
        }

        private static Structure.File ReadFile(string name)
        {
            // Sample files are looked up beside the executable, not in the current directory;
            // ReadAllBytes throws if one is missing.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
            var file = new Structure.File(System.IO.File.ReadAllBytes(path)) { FileName = name };
            // Only an .ies name, matched without regard to case, gets a file category here; an
            // .ldt file keeps whatever category the File constructor leaves.
            if (name.EndsWith(".ies", StringComparison.OrdinalIgnoreCase))
            {
                file.FileCategory = (int)FileSubType.IESFile;
            }
            return file;
        }

        /// <summary>
        /// A small PNG: a coloured disc over the given text.
        /// </summary>
        private static Structure.File DrawPicture(string text, Color colour)
        {
            // On the 160 by 120 canvas the 80-wide disc starts at x 40, so it is centred (40 + 40
            // = 80, half of 160), and ends at y 90, just above the text drawn at y 95.
            using (var bitmap = new Bitmap(160, 120))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var brush = new SolidBrush(colour))
            using (var font = new Font(FontFamily.GenericSansSerif, 12))
            using (var stream = new MemoryStream())
            {
                graphics.Clear(Color.White);
                graphics.FillEllipse(brush, 40, 10, 80, 80);
                graphics.DrawString(text, font, Brushes.Black, 45, 95);
                // The PNG bytes are copied out with ToArray before the using blocks dispose the
                // stream and bitmap.
                bitmap.Save(stream, ImageFormat.Png);
                return new Structure.File(stream.ToArray())
                {
                    FileName = text + ".png",
                    FileCategory = (int)FileCategory.Picture
                };
            }
        }

        private static void PrintLuminaire(Article luminaire)
        {
            Console.WriteLine();
            Console.WriteLine(luminaire.InternalIdentifier + " (node " + luminaire.ID + ")");
            Console.WriteLine("  name:        " + luminaire.GetName(English) + " / " + luminaire.GetName(German));
            Console.WriteLine("  description: " + luminaire.GetDescription(English) + " / " + luminaire.GetDescription(German));
            foreach (LampData lampData in luminaire.GetLampData())
            {
                Console.WriteLine("  lamp:        " + lampData.Equip + ", " + lampData.Lamp.GetName(0) + ", " + lampData.Lamp.LampData.Flux + " lm");
            }
            // Photometry is gathered from every data item's LEO list, flattened into one sequence.
            foreach (LEO leo in ULDEngine.GetDataItems(luminaire).SelectMany(item => item.LEOList))
            {
                Structure.File ldc = leo.LightEmittingSurface.LDC;
                Console.WriteLine("  photometry:  " + ldc.FileName + ", " + ldc.BinaryContent.Length + " bytes");
            }
            Structure.File picture = luminaire.Picture;
            // A luminaire without a picture prints none instead of reading a null file.
            Console.WriteLine("  picture:     " + (picture == null ? "none" : picture.FileName + ", " + picture.BinaryContent.Length + " bytes"));
            Console.WriteLine("  mounting:    type " + luminaire.MountingNode.MountingType + ", height " + luminaire.MountingNode.MountingHeight + " m");
        }
    }
}
