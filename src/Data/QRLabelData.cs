using System;

namespace WOK.Data
{
    /// <summary>
    /// The organisation label a QR code stands for.
    /// </summary>
    [Serializable]
    public class QRLabelData
    {
        public string LabelId;
        public string LabelName;
        public string BusinessId;
        public string BusinessName;
    }
}
