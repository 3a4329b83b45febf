/*
 * Holds one settings class per Office application, each stored as XML in a Welvitor folder under
 * the user's application data folder. The file is named after the runtime type, for example
 * SettingsExcel.xml. Load returns a new object read from that file, or the current object when
 * there is no file. Only public settable properties without XmlIgnore are saved.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using Welvitor.OfficeAddin.Net.Common.Enums;
using Welvitor.PdfCommon.Net.Enums.Creator.Preprocessing;

namespace Welvitor.OfficeAddin.Net.Common.PDFSettings
{
    /// <summary>
    /// Settings of the next PDF, kept from one start to the next in a small XML file of the user's.
    /// </summary>
    public abstract class SettingsBase
    {
        /// <summary>
        /// With the default of true, links stay in the PDF; with false, the base manager removes
        /// every link annotation.
        /// </summary>
        public bool ConvertLinks { get; set; } = true;

        /// <summary>
        /// XmlIgnore keeps this out of the file and Browsable(false) hides it from the property
        /// grid, so a loaded object always has OpenDocument here.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public PDFDataSource PDFDataSource { get; set; }

        /// <summary>
        /// A loaded object always has false here, for the same reason.
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public bool CreationSecure { get; set; }

        /// <summary>
        /// Uses the runtime type's name, so each subclass reads and writes its own file.
        /// </summary>
        private string FileName => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Welvitor", GetType().Name + ".xml");

        public SettingsBase Clone()
        {
            // This is a shallow copy, but every property is a bool or an enum, so edits made to
            // the copy leave the original unchanged.
            return (SettingsBase)MemberwiseClone();
        }

        /// <summary>The saved settings of this kind, or these where none are saved.</summary>
        public SettingsBase Load()
        {
            if (!File.Exists(FileName))
                return this;
            // A file that does not parse makes the deserializer throw InvalidOperationException.
            using (var stream = File.OpenRead(FileName))
                return (SettingsBase)new XmlSerializer(GetType()).Deserialize(stream);
        }

        public void Save()
        {
            // File.Create does not create missing folders, so the folder is created first.
            Directory.CreateDirectory(Path.GetDirectoryName(FileName));
            using (var stream = File.Create(FileName))
                new XmlSerializer(GetType()).Serialize(stream, this);
        }
    }

    public class SettingsExcel : SettingsBase
    {
        public bool ConvertSheetsToBookmarks { get; set; } = true;

        /// <summary>
        /// The default, ActiveSheets, exports only the active sheet.
        /// </summary>
        public SheetsLayout PrintingView { get; set; }
    }

    public class SettingsWord : SettingsBase
    {
        public bool ConvertHeadingStylesToBookmarks { get; set; } = true;
    }

    public class SettingsPowerPoint : SettingsBase
    {
        public bool AddBookmarks { get; set; } = true;

        public bool FrameSlides { get; set; }

        /// <summary>
        /// The default is SingleSlides, one slide per page.
        /// </summary>
        public enSlidesLayout SlidesLayout { get; set; }
    }
}
