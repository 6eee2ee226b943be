/*
 * Pairs a camera record with a string for its image.
 */
namespace PSClient2
{
    public class CameraSource
    {
        public PSSDB.PSDBCamera Camera { get; set; }
        public string CameraImage { get; set; }
    }
}
