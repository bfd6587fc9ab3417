namespace norroZo.IMail
{
    /// <summary>
    /// How an attachment is added: Auto follows the template's ZipAttachement.
    /// </summary>
    public enum UMessageAttachmentZipMethod
    {
        Auto,
        Zip,
        NoZip
    }
}
