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
    /// DBA, three luminaires with a lamp, an equipment, photometry, a picture and texts in English
    /// (2057) and German (1031), then reads them back and prints what the catalogue will show.
    /// Usage: CatalogueExample.exe [path of the Catalogue.dxb to create]
    /// </summary>
    internal static class Program
    {
        private const int English = 2057;
        private const int German = 1031;
        private const string ManufacturerName = "Example Lighting";

        private static int Main(string[] args)
        {
            string path = Path.GetFullPath(args.Length > 0 ? args[0] : "Catalogue.dxb");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            Helper.CreateNewDatabaseFromTemplate(path, true);

            var dba = new DBA(path);
            dba.OpenDBConnection();
            try
            {
                var ids = new List<int>
                {
                    SaveLuminaire(dba, "DL-100", "Downlight DL-100", "Einbaudownlight DL-100",
                        "Recessed LED downlight with a wide beam.", "LED-Einbaudownlight mit breiter Ausstrahlung.",
                        "Sample.ldt", "LED 20W", 2000, 20, Color.SteelBlue),
                    SaveLuminaire(dba, "DL-200", "Downlight DL-200", "Einbaudownlight DL-200",
                        "Recessed LED downlight, IES photometry.", "LED-Einbaudownlight, Lichtverteilung als IES.",
                        "Sample.ies", "LED 20W", 2000, 20, Color.DarkOrange),
                    SaveLuminaire(dba, "PL-300", "Panel PL-300", "Panel PL-300",
                        "Surface-mounted LED panel.", "Aufbau-LED-Panel.",
                        "Sample.ldt", "LED 35W", 3500, 35, Color.SeaGreen)
                };

                Console.WriteLine("Catalogue database: " + path);
                foreach (int id in ids)
                {
                    PrintLuminaire(dba.GetLuminaireUsingFileCache(id, 0));
                }
                Console.WriteLine(dba.GetLuminaireTable().Rows.Count + " luminaires stored.");
            }
            finally
            {
                dba.CloseDBConnection();
            }
            return 0;
        }

        /// <summary>
        /// Saves the lamp into the lamp pool first (the luminaire links it), then the luminaire:
        /// its shape, a light-emitting surface holding the photometry and, below that, the
        /// equipment with the lamp.
        /// </summary>
        private static int SaveLuminaire(DBA dba, string number, string nameEnglish, string nameGerman,
            string descriptionEnglish, string descriptionGerman, string photometryFile,
            string lampName, double flux, double load, Color colour)
        {
            var lamp = new LampGeometry
            {
                LampData = new LampDataObj
                {
                    Flux = flux, Power = load, ColorIndex = 80, CorrectionFactor = 1, LifeTime = 50000,
                    ColorTemperature = "3000K", Manufacturer = ManufacturerName
                }
            };
            SetTexts(lamp.SetName, lampName, lampName, lampName);
            SetTexts(lamp.SetLampColor, "3000K", "3000K", "3000K");
            dba.SaveLamp(lamp, true);
            lamp.LinkOnly = true;

            var equipment = new Equipment { NoLamps = 1, TotalLoad = load, SortNo = 0 };
            var lampCombi = new GeometryCombi();
            lampCombi.Geometries.Add(equipment);
            lampCombi.Geometries.Add(lamp);

            var surface = new PhotometricGeometry { LDC = ReadFile(photometryFile) };
            surface.SetName(0, "LEO");
            surface.SizeX = 0.15;
            surface.SizeY = 0.15;
            var leoCombi = new GeometryCombi();
            leoCombi.Geometries.Add(surface);
            leoCombi.GeometryCombis.Add(lampCombi);

            var shape = new Geometry { NodeType = (int)NodeTypes.Geometry, NodeSubType = (int)GeometrySubType.SHAPE };
            shape.SizeX = 0.2;
            shape.SizeY = 0.2;
            shape.SizeZ = 0.1;

            var luminaire = new Article
            {
                InternalIdentifier = number,
                Manufacturer = ManufacturerName,
                Status = ProductStatusEnum.Live,
                Picture = DrawPicture(number, colour),
                MountingNode = new Mounting { MountingType = 1, MountingHeight = 2.8, DefaultDistance = 0 }
            };
            luminaire.Geometries.Add(shape);
            luminaire.GeometryCombis.Add(leoCombi);
            SetTexts(luminaire.SetName, nameEnglish, nameEnglish, nameGerman);
            SetTexts(luminaire.SetNumber, number, number, number);
            SetTexts(luminaire.SetDescription, descriptionEnglish, descriptionEnglish, descriptionGerman);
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
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
            var file = new Structure.File(System.IO.File.ReadAllBytes(path)) { FileName = name };
            if (name.EndsWith(".ies", StringComparison.OrdinalIgnoreCase))
            {
                file.FileCategory = (int)FileSubType.IESFile;
            }
            return file;
        }

        /// <summary>
        /// A small PNG: a coloured disc with the article number.
        /// </summary>
        private static Structure.File DrawPicture(string number, Color colour)
        {
            using (var bitmap = new Bitmap(160, 120))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var brush = new SolidBrush(colour))
            using (var font = new Font(FontFamily.GenericSansSerif, 12))
            using (var stream = new MemoryStream())
            {
                graphics.Clear(Color.White);
                graphics.FillEllipse(brush, 40, 10, 80, 80);
                graphics.DrawString(number, font, Brushes.Black, 45, 95);
                bitmap.Save(stream, ImageFormat.Png);
                return new Structure.File(stream.ToArray())
                {
                    FileName = number + ".png",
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
            foreach (LEO leo in ULDEngine.GetDataItems(luminaire).SelectMany(item => item.LEOList))
            {
                Structure.File ldc = leo.LightEmittingSurface.LDC;
                Console.WriteLine("  photometry:  " + ldc.FileName + ", " + ldc.BinaryContent.Length + " bytes");
            }
            Structure.File picture = luminaire.Picture;
            Console.WriteLine("  picture:     " + (picture == null ? "none" : picture.FileName + ", " + picture.BinaryContent.Length + " bytes"));
            Console.WriteLine("  mounting:    type " + luminaire.MountingNode.MountingType + ", height " + luminaire.MountingNode.MountingHeight + " m");
        }
    }
}
