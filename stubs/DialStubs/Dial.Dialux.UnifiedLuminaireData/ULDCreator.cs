// Stand-in for the host program's ULD COM library (Dial.Dialux.UnifiedLuminaireData): the ULD
// creator. The host program is not rebuilt: what is sent to its project, its user database or its
// database arrives as one XML file per send (the product as SaveSafeArray writes it, with the
// attribute SentTo) in the host stand-in's inbox, DIALuxProgram.Inbox.
using System;
using System.IO;
using System.Xml.Linq;

namespace Dial.Dialux.UnifiedLuminaireData
{
    public interface ULDCreator
    {
        object Product { get; set; }
        object CreateFromSafearray(ref object data);
        object CreateFromFile(string fileName);
        void SendToProject();
        void SendToUserDatabase();
        void SaveToDatabase(string manufacturer, int option1, int option2);
        void SaveULD(string fileName);
    }

    public class ULDCreatorClass : ULDCreator
    {
        public object Product { get; set; }

        /// <summary>
        /// Reads a product saved by this library, or an LDT or IES file; see ProductClass.LoadFromSafearray.
        /// </summary>
        public object CreateFromSafearray(ref object data)
        {
            var product = new ProductClass();
            product.LoadFromSafearray(ref data);
            return product;
        }

        public object CreateFromFile(string fileName)
        {
            object data = File.ReadAllBytes(fileName);
            return CreateFromSafearray(ref data);
        }

        public void SendToProject()
        {
            Deliver("Project");
        }

        public void SendToUserDatabase()
        {
            Deliver("UserDatabase");
        }

        public void SaveToDatabase(string manufacturer, int option1, int option2)
        {
            Deliver("Database", new XAttribute("Database", manufacturer ?? string.Empty),
                new XAttribute("Option1", option1), new XAttribute("Option2", option2));
        }

        public void SaveULD(string fileName)
        {
            File.WriteAllBytes(fileName, (byte[])CurrentProduct().SaveSafeArray());
        }

        private ProductClass CurrentProduct()
        {
            var product = Product as ProductClass;
            if (product == null)
                throw new InvalidOperationException("No ULD product has been set.");
            return product;
        }

        private void Deliver(string target, params XAttribute[] details)
        {
            var sent = new XElement(CurrentProduct().Element);
            sent.SetAttributeValue("SentTo", target);
            sent.Add(details);
            Directory.CreateDirectory(DIALuxProgram.Inbox);
            string fileName = DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + target + "-" + Guid.NewGuid().ToString("N") + ".xml";
            sent.Save(Path.Combine(DIALuxProgram.Inbox, fileName));
        }
    }
}
