/*
 * Describes a file to attach to a message: its name, its MIME type, the path of its data, its size
 * and whether the file is deleted after sending. The name is sanitised whenever Name is set.
 * CreateFromFile names the attachment after the path when no name is given, then detects the type
 * from that name's extension. CreateFromStream first copies the stream into a temporary file and
 * marks that file for deletion.
 */
using TemplateObjet.API;
using System.IO;

namespace norroZo.IMail
{
    public class UMessageAttachment
    {
        bool _DeleteAfterSent = false;
        bool _AutoName = false;

        string _Name = "";
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                // Each character in GetInvalidFileNameChars is passed to FormatString.Replace with
                // '_'. Path separators in a name taken from a full path are among those
                // characters.
                _Name = FormatString.Replace(value, System.IO.Path.GetInvalidFileNameChars(), '_');
            }
        }

        string _ContentType = "";
        public string ContentType
        {
            get
            {
                return _ContentType;
            }
            set
            {
                _ContentType = value;
            }
        }

        string _DataFilename = "";
        public string DataFilename
        {
            get
            {
                return _DataFilename;
            }
            set
            {
                _DataFilename = value;
            }
        }

        long _Size = -1;
        public long Size
        {
            get
            {
                // The size is read from the file on first access and cached, so later changes to
                // the file are not seen. Opening a missing DataFilename throws.
                if (_Size < 0)
                    using (Stream s = System.IO.File.Open(DataFilename, FileMode.Open, FileAccess.Read))
                        _Size = s.Length;
                return _Size;
            }
        }

        public bool DeleteAfterSent
        {
            get
            {
                return _DeleteAfterSent;
            }
        }

        public bool AutoName
        {
            get
            {
                return _AutoName;
            }
        }

        public UMessageAttachment()
        {

        }

        public UMessageAttachment Clone()
        {
            // The copy starts with _Size at -1, so it reads the size again from the file on first
            // use.
            return new UMessageAttachment()
            {
                _Name = _Name,
                _ContentType = _ContentType,
                _DataFilename = _DataFilename,
                _DeleteAfterSent = _DeleteAfterSent
            };
        }

        public static UMessageAttachment CreateFromFile(string filename, string attachmentName = null, string contentType = null, bool deleteAfterSent = false)
        {
            UMessageAttachment ret = new UMessageAttachment();
            // A null or empty name makes the path itself the name, sanitised by the Name setter,
            // and AutoName is set.
            if (attachmentName == null || attachmentName == "")
            {
                ret.Name = filename;
                ret._AutoName = true;
            }
            else
            {
                ret.Name = attachmentName;
            }
            ret._ContentType = contentType;
            ret._DeleteAfterSent = deleteAfterSent;


            // Detection reads Name, so it has to run after the name is set above. A name ending in
            // .csv gives text/plain.
            if (ret._ContentType == null || ret._ContentType == "")
                ret._ContentType = ret.AutodetectContentType();

            // The path is stored last. Size and the sending side read the data through this path.
            ret._DataFilename = filename;

            return ret;
        }

        /// <summary>
        /// Détecte le type mime à partir de l'extention du nom du fichier.
        /// </summary>
        public string AutodetectContentType()
        {
            if (Name == "" || Name == null)
                return "application/octet-stream";

            // Only the last dot counts, and the extension is lowered: "rapport.v2.PDF" gives
            // ".pdf" and so application/pdf.
            int index = Name.LastIndexOf('.');

            if (index >= 0)
                switch (Name.Substring(index).ToLower())
                {
                    case ".pdf":
                        return "application/pdf";

                    case ".zip":
                        return "application/zip";

                    case ".csv":
                    case ".txt":
                    case ".text":
                        return "text/plain";

                    case ".jpg":
                    case ".jpeg":
                        return "image/jpeg";

                    default:
                        return "application/octet-stream";
                }

            // A name with no dot falls back to the generic binary type.
            return "application/octet-stream";
        }

        public static UMessageAttachment CreateFromStream(Stream stream, string attachmentName, string contentType = null)
        {
            // GetTempFileName creates an empty file, and the stream is copied into it from its
            // current position. The caller's stream is not disposed here.
            string tmpFile = System.IO.Path.GetTempFileName();
            using (Stream File = System.IO.File.OpenWrite(tmpFile))
                stream.CopyTo(File);
            // The temporary file is passed with deleteAfterSent set to true.
            return UMessageAttachment.CreateFromFile(tmpFile, attachmentName, contentType, true);
        }
    }
}
