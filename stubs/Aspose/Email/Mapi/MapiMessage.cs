// Stand-in for Aspose.Email.Mapi.MapiMessage: opens an Outlook .msg file with MsgReader and lists
// its attachments (files, and attached messages as .msg files) for saving.
using System;
using System.Collections.Generic;
using System.IO;
using MsgReader.Outlook;

namespace Aspose.Email.Mapi
{
    public class MapiMessage : IDisposable
    {
        internal Storage.Message Message { get; private set; }
        public MapiAttachmentCollection Attachments { get; private set; }

        public static MapiMessage FromFile(string fileName)
        {
            MapiMessage objMapi = new MapiMessage();
            objMapi.Message = new Storage.Message(fileName);
            objMapi.Attachments = new MapiAttachmentCollection();
            foreach (object objItem in objMapi.Message.Attachments)
            {
                Storage.Attachment objAttach = objItem as Storage.Attachment;
                if (objAttach != null)
                {
                    objMapi.Attachments.Add(new MapiAttachment(objAttach.FileName, objAttach.ContentId, objAttach.MimeType, objAttach.Data));
                }
                else if (objItem is Storage.Message)
                {
                    // An attached message is saved as a .msg file named after its subject
                    // (MsgReader's FileName already ends with ".msg").
                    Storage.Message objInner = (Storage.Message)objItem;
                    using (MemoryStream objStream = new MemoryStream())
                    {
                        objInner.Save(objStream);
                        objMapi.Attachments.Add(new MapiAttachment(objInner.FileName, null, "application/vnd.ms-outlook", objStream.ToArray()));
                    }
                }
            }
            return objMapi;
        }

        public void Dispose()
        {
            if (Message != null)
            {
                Message.Dispose();
                Message = null;
            }
        }
    }

    public class MapiAttachment
    {
        internal MapiAttachment(string p_strFileName, string p_strContentId, string p_strMimeType, byte[] p_bData)
        {
            FileName = p_strFileName;
            ContentId = p_strContentId;
            MimeType = p_strMimeType;
            Data = p_bData ?? new byte[0];
        }

        public string FileName { get; private set; }
        internal string ContentId { get; private set; }
        internal string MimeType { get; private set; }
        internal byte[] Data { get; private set; }

        public void Save(string fileName)
        {
            File.WriteAllBytes(fileName, Data);
        }
    }

    public class MapiAttachmentCollection : List<MapiAttachment>
    {
    }
}
