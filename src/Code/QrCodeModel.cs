/*
 * Plain data holder pairing a QR code's base64 string with its id.
 */
namespace Code
{
    class QrCodeModel
    {
        public string base64 { get; set; }

        public string id { get; set; }
    }
}
