/*
 * Класс обертка интерфейса NetVideo
 * */
using NetVideo;
using NetVideo.Archive;
using PS3Intrf;
using PSVideoIntrf;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PSNVDDomination
{
    public sealed class DomSource : IPSMediaSource, IPSMediaFrameSource
    {
        /// <summary>
        /// Task handed to Run. The frame handler reads its type, speed and export mode and writes
        /// its Position.
        /// </summary>
        PSVideoIntrf.PSMediaTask f_task;
        Exception f_error;

        Thread f_thread;
        /// <summary>
        /// Set by Disconnect and cleared by SendTask. The archive pacing loop stops on it.
        /// </summary>
        bool is_close;
        NetVideoServer server;          // Инициализация сервера
        CancellationToken cancellationToken;


        RealtimeVideoSubscription subLive = null;       // Подписка на Live
        NetVideoArchiveSubscription subArch = null;     // Подписка на запись

        /// <summary>
        /// Raised by each DomFrame constructor and lowered by that frame's first SetProcessed; Run
        /// resets it to 0 when a task starts.
        /// </summary>
        internal int f_unprocessed_frames;

        IPSManagedAllocator s_allocator;
        IPSManagedBuffer s_ibuffer;
        PSVideoIntrf.PSMediaFrameReceivedArgs received_args;

        DateTime dt_start = DateTime.MinValue;      // Время начала дорожки
        DateTime dt_timestamp_start = DateTime.MinValue;  // Время первого кадра дорожки
        /// <summary>
        /// Counts key frames up to 2. Until two have arrived, a key frame alone does not mark the
        /// source Connected. It is reset only when an archive task starts.
        /// </summary>
        int key_frame = 0;                                 // Первый ключевой кадр

        public DomDriver Driver { get; private set; }

        public DomCamera Camera { get; private set; }

        object f_lock = new object();

        /// <summary>
        /// Starts Disconnected and changes only through SetSourceState.
        /// </summary>
        PSVideoIntrf.PSMediaSourceState f_state = PSVideoIntrf.PSMediaSourceState.Disconnected;

        public DomSource(DomDriver driver, DomCamera camera)
        {
            if (driver == null)
                throw new ArgumentNullException("driver");
            if (camera == null)
                throw new ArgumentNullException("camera");
            this.Driver = driver;
            this.Camera = camera;
        }

        #region IPSMediaSource Members

        public IPSMediaChannel Channel
        {
            get { return this.Camera; }
        }

        public event PSMediaSourceStateChangedHandler StateChanged;

        public PSMediaSourceState State
        {
            get { return this.f_state; }
        }

        public object Lock
        {
            get { return this.f_lock; }
        }

        public Exception Error
        {
            get { return this.f_error; }
        }

        // Формат изображения с камеры
        public PSVideoIntrf.PSFrameFormat Format
        {
            get { return PSVideoIntrf.PSFrameFormat.H264; }
        }

        public event PSVideoIntrf.PSMediaFrameReceivedHandler Received;

        /// <summary>
        /// Each call starts a new background thread for the given task. The task is marked
        /// InProgress and the state moves to Connecting before the thread runs; Run sets Connecting
        /// again, which raises no second event.
        /// </summary>
        public void SendTask(PSVideoIntrf.PSMediaTask task)
        {
            if (task == null)
                throw new ArgumentNullException("task");
            task.Status = PSMediaTaskStatus.InProgress;
            f_thread = new Thread(Run);
            f_thread.Name = "Domination.DomSource";
            f_thread.IsBackground = true;
            SetSourceState(task, PSMediaSourceState.Connecting);
            // Cleared before the thread starts, so a Disconnect that comes while Run connects ends
            // the run.
            is_close = false;
            f_thread.Start(task);
        }

        /// <summary>
        /// Because the method is async void, the thread ends at the first await that doesn't
        /// complete at once, and the rest runs on a thread-pool thread. Failures in the body are
        /// caught at the end, which marks the task as Error, records the error and disconnects.
        /// </summary>
        async void Run(object state)
        {
            Interlocked.Exchange(ref this.f_unprocessed_frames, 0);
            var task = (PSMediaTask)state;
            this.f_task = task;
            try
            {
                SetSourceState(f_task, PSMediaSourceState.Connecting);
                // An empty string means the server connected; any other text is the reason it did
                // not.
                string RetConn = await Connect();

                if (!String.IsNullOrEmpty(RetConn))
                { // Сервер не подключен и ставим вывод ошибки
                    // SetSourceError puts the source in Error, and Disconnect then moves it to
                    // Disconnected. Listeners see both changes, and Error keeps the exception.
                    SetSourceError(f_task, new System.Exception(RetConn));
                    Disconnect();
                    return;
                }

                // A channel number above the server's channel count fails here and goes to the
                // catch below.
                if (Camera.Channel > server.Channels.Count)
                { // Error: неверно указан номер канала
                    throw new System.Exception(String.Format("неверный номер канала '{0}'", Camera.Channel));
                }

                NetVideoChannel channel = server.Channels[Camera.Channel];        // Канал камеры
                switch (f_task.Type)
                {
                    case PSMediaTaskType.Live:
                        #region Live

                        // A live subscription uses the substream only if the channel has one and
                        // the task asks for low quality. Low-latency mode is switched on whenever
                        // the channel supports it.
                        subLive = channel.Subscribe();
                        if (channel.HasSubstream && f_task.UseLowQuality)
                        {
                            subLive.UseSubstream = true;
                        }
                        else
                        {
                            subLive.UseSubstream = false;
                        }
                        if (channel.CanLowLatencyMode)
                        {
                            subLive.LowLatencyMode = true;
                        }

                        subLive.NewMessage += Subscription_NewMessage;

                        await subLive.ConnectAsync(cancellationToken)
                            .ConfigureAwait(false);
                        break;
                    #endregion
                    case PSMediaTaskType.Archive:
                        #region Playback & Export
                        // Pacing and key-frame state restart for each archive task, so the first
                        // frame of this run sets the new time base.
                        dt_timestamp_start = dt_start = DateTime.MinValue;
                        key_frame = 0;
                        // A task that comes from live view with a set position is moved back by
                        // LiveToArchiveDelta before the archive is asked for that position.
                        if (f_task.IsFromLive && f_task.Position != DateTime.MinValue)
                        {
                            f_task.Position = f_task.Position - f_task.LiveToArchiveDelta;
                        }
                        subArch = server.Archive.Subscribe();
                        subArch.NewMessage += Subscription_NewMessage;
                        try
                        {
                            await subArch.ConnectAsync(cancellationToken);
                        }
                        catch (ConnectionLimitException) { throw new Exception("Connection limit!"); }
                        var playback_settings = subArch.CreatePlaybackSettings();
                        // Playback is enabled only for this camera's channel, starting at the task
                        // position and going forward.
                        playback_settings.Channels[Camera.Channel].IsPlayRecord = true;
                        playback_settings.Position = f_task.Position;
                        playback_settings.Direction = ArchivePlayDirection.Forward;
                        playback_settings.Speed = new PlaybackSettings.StreamSpeed() { AllChannels = true, FullStreamChannel = Camera.Channel };
                        subArch.ApplyPlaybackSettings(playback_settings);

                        break;
                    #endregion
                    default:
                        throw new System.Exception("Неверный тип запроса.");
                }
                // A Disconnect that came while connecting found no subscription yet: close it now.
                if (is_close)
                    Disconnect();
            }
            catch (Exception ex)
            {
                f_task.Status = PSVideoIntrf.PSMediaTaskStatus.Error;
                SetSourceError(f_task, ex);
                Disconnect();
            }
        }

        /// <summary>
        /// Creates a new server object on each call and gives it five seconds to connect. Timeout,
        /// bad credentials and socket failures come back as message text, and an empty string means
        /// success. Any other exception propagates to the caller, which in Run is the catch that
        /// reports it.
        /// </summary>
        public async Task<string> Connect()
        {
            string res = "";
            this.server = new NetVideoServer(Camera.Host, Convert.ToUInt16(Camera.Port));
            server.SetCredentials(Camera.Login, Camera.Password);

            using (var cts = new CancellationTokenSource(5000))
            {
                try
                {
                    await server.ConnectAsync(cts.Token);
                }
                catch (TaskCanceledException) { res = "Connection timed out!"; }
                catch (UnauthorizedAccessException) { res = "Wrong login or password!"; }
                catch (System.Net.Sockets.SocketException) { res = "Couldn't connect to specified server"; }
            }

            return res;
        }
        

        /// <summary>
        /// Runs for every message from the live or archive subscription. Only images are handled;
        /// other messages are ignored.
        /// </summary>
        private void Subscription_NewMessage(object sender, NetVideoMessage msg)
        {



            if (msg is NetVideoImage)
            {
                NetVideoImage image = (NetVideoImage)msg;

                // The image bytes are copied out of their segment and then into a buffer from the
                // driver's managed allocator. That buffer goes to the new DomFrame, which releases
                // it through ReleaseData.
                byte[] data = new byte[image.Data.Count];
                Array.Copy(image.Data.Array, image.Data.Offset, data, 0, image.Data.Count);

                // Конфигурация буфера
                s_allocator = this.Camera.mDriver.ManagedAllocator;
                s_ibuffer = s_allocator.Alloc(data.Count());
                s_ibuffer.CopyFrom(0, data, 0, data.Count());

                // Outside export mode, the source turns Connected on the first non-key frame, or
                // on any frame after two key frames. Trace: a key frame with key_frame 0 leaves
                // the state unchanged and makes key_frame 1, a second key frame makes it 2, and
                // the next frame of either kind switches to Connected. In export mode the first
                // image switches it at once.
                if (!f_task.IsExportMode)
                {
                    if (f_state != PSMediaSourceState.Connected)
                    {
                        if (!image.IsKeyFrame || key_frame >= 2)
                        {
                            // Изменение статуса работы видеопотока
                            SetSourceState(f_task, PSMediaSourceState.Connected);
                        }
                    }
                    if (key_frame < 2 && image.IsKeyFrame)
                    { // Пришли первые два ключевых кадра
                        key_frame++;
                    }
                }
                else
                {
                    // Отображение как подключенного на стадии копирования
                    SetSourceState(f_task, PSMediaSourceState.Connected);
                }

                switch (f_task.Type)
                {
                    // Обработка картинки на live
                    case PSMediaTaskType.Live:
                        // Live frames carry the wall-clock time of arrival; archive frames carry
                        // the recorded timestamp.
                        f_task.Position = DateTime.Now;
                        break;
                    default:
                        // Промотка архива до конкретной даты
                        f_task.Position = image.Timestamp;

                        if (!f_task.IsExportMode)
                        {
                            // The first archive frame ties its timestamp to the current time, and
                            // later frames are held back against that pair.
                            if (dt_start == DateTime.MinValue)
                            {   // Установка начала дорожки
                                dt_start = DateTime.Now;
                                dt_timestamp_start = image.Timestamp;
                            }
                            // Speeds 2 and 4 use a fixed pause per frame, 500 and 250 ms, without
                            // looking at timestamps.
                            if (f_task.Speed == 2f)
                            {   // Скорость архива равна 2
                                Thread.Sleep(500);
                            }
                            else if (f_task.Speed == 4f)
                            {   // Скорость архива равна 4
                                Thread.Sleep(250);
                            }
                            else
                            {   // По системному времени
                                // At any other speed the handler waits in 100 ms steps until the
                                // stream time since the first frame no longer exceeds the wall
                                // time since then. For example, a frame 1.5 s into the stream that
                                // arrives 1.2 s in waits about three steps. A Disconnect during
                                // the wait drops the frame.
                                while ((image.Timestamp - dt_timestamp_start).TotalMilliseconds > (DateTime.Now - dt_start).TotalMilliseconds)
                                {
                                    Thread.Sleep(100);
                                    if (is_close)
                                        return;
                                }
                            }
                        }
                        break;
                }


                DomFrame frame = new DomFrame(this, f_task, s_ibuffer);
                // Handlers of Received run on the thread that called this handler, after any
                // pacing above. The args object is kept in a field.
                if (Received != null)
                {
                    received_args = new PSMediaFrameReceivedArgs(this, f_task, frame);
                    Received(this, received_args);
                }
            }
        }

        /// <summary>
        /// Closes whatever subscriptions exist and forgets them, then closes the server. It then
        /// sets is_close, so a running pacing loop stops, and finally reports Disconnected. The
        /// server object is kept; the next Connect replaces it.
        /// </summary>
        public void Disconnect()
        {
            if (subLive != null)
            {// Закрываем подписку на live
                subLive.Close();
                subLive = null;
            }
            if (subArch != null)
            {// Закрываем поток архива
                subArch.Close();
                subArch = null;
            }
            if (server != null)
            {// Закрываем сервер
                server.Close();
            }
            is_close = true;


            SetSourceState(f_task, PSMediaSourceState.Disconnected);
        }

        /// <summary>
        /// The exception stays in Error through later state changes until another error replaces
        /// it.
        /// </summary>
        private void SetSourceError(PSVideoIntrf.PSMediaTask task, Exception e)
        {
            this.f_error = e;
            SetSourceState(task, PSMediaSourceState.Error);
        }

        /// <summary>
        /// Raises StateChanged only when the state actually changes, passing the task with the old
        /// and new state.
        /// </summary>
        private void SetSourceState(PSVideoIntrf.PSMediaTask task, PSVideoIntrf.PSMediaSourceState state)
        {
            if (state != this.f_state)
            {
                var Old = this.f_state;
                this.f_state = state;
                if (StateChanged != null)
                    StateChanged(this, new PSVideoIntrf.PSMediaSourceStateChangedArgs(this, task, Old, state));
            }
        }

        #endregion
    }
}
