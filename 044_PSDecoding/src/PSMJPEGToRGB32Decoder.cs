/*
 * Decodes MJPEG frames into RGB32 bitmap frames. PushInputFrame gets the compressed bytes, loads
 * them as a System.Drawing image and wraps the result in a PSBitmapFrame. The decoded frame goes
 * first to BufferDecoded handlers, and then to Received subscribers unless a handler marked it
 * processed. Whatever the outcome, the input frame is marked processed and its data is released.
 * The remaining members report fixed values: connected state, no channel and no error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PSVideoIntrf;
using System.Drawing;
using System.Drawing.Imaging;
using PS3Intrf;

namespace PSDecoding
{
    public sealed class PSMJPEGToRGB32Decoder : IPSMediaDecoder
    {
        public PSFrameFormat InputFormat { get { return PSFrameFormat.MJPEG; } }
        public PSFrameFormat OutputFormat { get { return PSFrameFormat.RGB32; } }

        /// <summary>
        /// Transcode compressed frame format PS_MJPEG to uncompressed PS_RGB32.
        /// </summary>
        public void PushInputFrame(IPSMediaFrame frame)
        {
            try
            {
                // Returning here still runs the finally block, so an inactive decoder marks the
                // frame processed and releases it without decoding.
                if (f_active == false) return;

                //use image to decode JPEG
                if (Received != null)
                {
                    //convert PS buffer to byte[] array for Stream loader
                    byte[] imgData;
                    // A managed buffer hands over its byte array directly with no copy; any other
                    // buffer is copied in full, DataSize bytes from offset 0.
                    if (frame.Data is IPSManagedBuffer)
                        imgData = ((IPSManagedBuffer)frame.Data).Data;
                    else
                    {
                        imgData = new byte[frame.Data.DataSize];
                        frame.Data.CopyTo(imgData, 0, 0, imgData.Length);
                    }

                    //load image
                    Image image = Image.FromStream(new MemoryStream(imgData, false));  //must be left open

                    //create frame
                    PSBitmapFrame bitmapFrame = new PSBitmapFrame(this, image, frame);

                    image.Dispose();

                    //call event
                    bool decodingNotHandledByClient = true;
                    if (BufferDecoded != null)
                    {
                        PSMediaBufferDecodedArgs e = new PSMediaBufferDecodedArgs(this, frame.Task, bitmapFrame);
                        BufferDecoded(this, e);
                        frame.ReleaseData();
                        // If a handler sets WasProcessed to true, Received is skipped; if every
                        // handler leaves it false, Received also gets the same bitmap frame.
                        decodingNotHandledByClient = (e.WasProcessed == false);
                    }
                    if (decodingNotHandledByClient)
                        Received(this, new PSMediaFrameReceivedArgs(this, null, bitmapFrame));
                }
            }
            finally
            {
                // This runs even when loading the image throws, so the caller's frame never stays
                // unprocessed.
                frame.SetProcessed();
                frame.ReleaseData();
            }
        }

        public void Dispose()
        {
        }

        public PSFrameFormat Format
        {
            get { return OutputFormat; }
        }

        public event PSMediaFrameReceivedHandler Received;

        public IPSMediaChannel Channel
        {
            get { return null; }
        }

        public PSMediaSourceState State
        {
            get { return PSMediaSourceState.Connected; }
        }

        /// <summary>
        /// Volatile so the check in PushInputFrame reads the current value from any thread; it
        /// starts true.
        /// </summary>
        private volatile bool f_active = true;
        private object f_lock = new object();
        public object Lock
        {
            get { return f_lock; }
        }
        public System.Exception Error
        {
            get { return null; }
        }

        public bool IsBufferDecodedHandlerSupported
        {
            get
            {
                return false;
            }
        }

        public event PSMediaSourceStateChangedHandler StateChanged;
        public event PSMediaBufferDecodedHandler BufferDecoded;
        public event PSMediaPositionChangedHandler PositionChanged;

        /// <summary>
        /// Decoders only transform frames pushed into them, so task and speed control throw
        /// NotSupportedException.
        /// </summary>
        public void SendTask(PSMediaTask task)
        {
            throw new NotSupportedException("SendTask is not supported by decoders.");
        }

        public void Disconnect()
        {
            // Disconnect only delegates to Dispose, whose body is empty.
            Dispose();
        }

        public void SetSpeed(int speed)
        {
            throw new NotSupportedException("SetSpeed is not supported by decoders.");
        }
    }
}
