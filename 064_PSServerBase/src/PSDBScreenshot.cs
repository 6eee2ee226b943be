using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using PSBase;
using PS3Intrf;
using PSSDB;
using PSServerIntrf;
using PSDeviceIntrf;
using PSVideoIntrf;

namespace PSServerBase
{
    /// <summary>
    /// Скриншоты нарушений (job_config схемы PSDBScreenshot.xml, настраивается утилитой ViolationScreenshot).
    /// Каждый день в Time для нарушений за прошедшие сутки, тип которых отмечен "Скриншот", из архива камеры кассы
    /// нарушения берутся Count кадров: первый за PreTime секунд до нарушения, следующие через Interval секунд.
    /// Кадры сохраняются в PathSave\гггг-ММ-дд\{ид нарушения}_{N}.jpg; уже сохраненные не запрашиваются снова.
    /// </summary>
    public sealed class PSDBScreenshot : PSJob
    {
        /// <summary>
        /// The longest wait for one frame from the camera's archive.
        /// </summary>
        static readonly TimeSpan FRAME_TIMEOUT = TimeSpan.FromSeconds(30);

        #region Настройки

        /// <summary>
        /// Путь сохранения.
        /// </summary>
        [PSObjectConfigField(false)]
        public string PathSave { get; set; }

        /// <summary>
        /// Время запуска в рамках суток.
        /// </summary>
        [PSObjectConfigField(false)]
        public TimeSpan Time
        {
            get { return ((PSAlarmSheduler)Sheduler).Time; }
            set { ((PSAlarmSheduler)Sheduler).Time = value; }
        }

        /// <summary>
        /// Time as a date for the settings' time picker (only the time part counts), as PSDBCleaner does.
        /// </summary>
        public DateTime? NullableDate
        {
            get { return DateTime.MinValue + Time; }
            set { if (value.HasValue) Time = value.Value.TimeOfDay; else Time = TimeSpan.Zero; }
        }

        /// <summary>
        /// Количество скриншотов на нарушение.
        /// </summary>
        [PSObjectConfigField(false)]
        public int Count { get; set; }

        /// <summary>
        /// Интервал между скриншотами, секунд.
        /// </summary>
        [PSObjectConfigField(false)]
        public int Interval { get; set; }

        /// <summary>
        /// Предварительное время: за сколько секунд до нарушения первый скриншот.
        /// </summary>
        [PSObjectConfigField(false)]
        public int PreTime { get; set; }

        #endregion

        public PSDBScreenshot()
            : base("PSDBScreenshot", new PSAlarmSheduler(), PSJobFlags.None)
        {
            PathSave = "";
            Count = 1;
            Interval = 1;
            PreTime = 0;
        }

        public override void Run()
        {
            Run(DateTime.Now);
        }

        /// <summary>
        /// Takes the screenshots of the violations of the day before now. A violation whose camera gives no frame
        /// (no camera, a driver that does not load, a camera that does not answer) is logged and the others still
        /// go; the job ends with an exception naming the failures.
        /// </summary>
        public void Run(DateTime now)
        {
            var db = PSStatic.GetDatabase(false);
            var types = new HashSet<int>(db.ViolationTypes.SelectWithAutoSort().Where(i => i.IsScreen).Select(i => i.Code));
            var from = now.AddDays(-1);
            var violations = db.Violations.Select(db.Violations.Asc(i => i.Date), db.Violations.Filter(i => i.Date >= from && i.Date < now)).ToArray();
            var errors = new List<string>();
            int saved = 0;

            foreach (var violation in violations.Where(i => i.ViolationType.Key != null && types.Contains(i.ViolationType.TypedKey)))
            {
                try
                {
                    var cash = violation.Cash.TypedRecord;
                    var camera = cash == null ? null : cash.Camera.TypedRecord;
                    if (camera == null)
                        throw new PSException("у кассы нет камеры");

                    var dir = Path.Combine(PathSave, violation.Date.ToString("yyyy-MM-dd"));
                    Directory.CreateDirectory(dir);
                    IPSMediaChannel channel = null;
                    for (int n = 0; n < Count; n++)
                    {
                        var file = Path.Combine(dir, string.Format("{0}_{1}.jpg", violation.ID, n + 1));
                        if (File.Exists(file))
                            continue;
                        if (channel == null)
                            channel = OpenChannel(camera);
                        var position = violation.Date.AddSeconds(n * Interval - PreTime);
                        File.WriteAllBytes(file, TakeFrame(channel, position));
                        saved++;
                    }
                }
                catch (Exception ex)
                {
                    errors.Add(string.Format("Нарушение {0} ({1:G}, касса {2}): {3}", violation.ID, violation.Date, violation.CashNo, ex.Message));
                    LogError(errors.Last());
                }
            }

            Log("Сохранено скриншотов: {0}", saved);
            if (errors.Count > 0)
                throw new PSException("Скриншоты нарушений с ошибками:\r\n" + string.Join("\r\n", errors));
        }

        /// <summary>
        /// The camera's video channel through its driver (the camera's Driver file), as the client opens it.
        /// </summary>
        static IPSMediaChannel OpenChannel(PSDBCamera camera)
        {
            IPSDeviceDriver driver = DeviceDriverManager.Get(camera.Driver);
            driver.SetAllocators(PSAllocator.Managed, PSAllocator.Unmanaged);
            IPSDevice device = driver.CreateDeviceFromIdent(camera.Ident);
            if (!device.PossiblySupportsType(PSVideoType.ID) || !(device is IPSMediaChannel))
                throw new PSException(string.Format("камера \"{0}\" не дает видео", camera.Name));
            return (IPSMediaChannel)device;
        }

        /// <summary>
        /// The first video frame of the archive at position, as JPEG.
        /// </summary>
        static byte[] TakeFrame(IPSMediaChannel channel, DateTime position)
        {
            var source = channel.CreateSource();
            var done = new ManualResetEvent(false);
            byte[] image = null;
            Exception error = null;
            source.StateChanged += (s, a) =>
            {
                if (a.NewState == PSMediaSourceState.Error || a.NewState == PSMediaSourceState.Disconnected)
                    done.Set();
            };
            ((IPSMediaFrameSource)source).Received += (s, a) =>
            {
                var frame = a.Frame;
                try
                {
                    if (image == null && error == null && frame.MajorType != PSFrameMajorType.Audio)
                        image = ToJpeg(frame);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                finally
                {
                    frame.SetProcessed();
                    frame.ReleaseData();
                }
                if (image != null || error != null)
                    done.Set();
            };
            try
            {
                source.SendTask(PSMediaTask.CreateSnapshot(source, position));
                done.WaitOne(FRAME_TIMEOUT);
            }
            finally
            {
                source.Disconnect();
            }
            if (image != null)
                return image;
            if (error != null)
                throw error;
            if (source.Error != null)
                throw new PSException(string.Format("нет кадра на {0:G}: {1}", position, source.Error.Message), source.Error);
            throw new PSException(string.Format("нет кадра на {0:G}", position));
        }

        /// <summary>
        /// MJPEG frames are JPEG pictures already; RGB32 frames are encoded. Other formats need a decoder.
        /// </summary>
        static byte[] ToJpeg(IPSMediaFrame frame)
        {
            int offset = frame.IsHeadIncluded ? frame.HeadSize : 0;
            var data = new byte[frame.Data.DataSize - offset];
            frame.Data.CopyTo(data, 0, offset, data.Length);
            if (frame.Format == PSFrameFormat.MJPEG)
                return data;
            if (frame.Format != PSFrameFormat.RGB32)
                throw new NotSupportedException(string.Format("кадры формата {0} не сохраняются", frame.Format));

            int stride = frame.Stride != 0 ? frame.Stride : frame.Width * 4;
            using (var bitmap = new Bitmap(frame.Width, frame.Height, PixelFormat.Format32bppRgb))
            using (var stream = new MemoryStream())
            {
                var bits = bitmap.LockBits(new Rectangle(0, 0, frame.Width, frame.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppRgb);
                for (int y = 0; y < frame.Height; y++)
                    System.Runtime.InteropServices.Marshal.Copy(data, y * stride, bits.Scan0 + y * bits.Stride, frame.Width * 4);
                bitmap.UnlockBits(bits);
                if (frame.NeedRotate)
                    bitmap.RotateFlip(RotateFlipType.RotateNoneFlipY);
                bitmap.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }
    }
}
