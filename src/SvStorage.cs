using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace NorroFen
{

    /// <summary>
    /// Runs high-score file work on a background thread. Device prompts and events stay on the main
    /// thread through the mainActions queue, which Update drains.
    /// </summary>
    public class SvStorage
    {
        public delegate void Action();
        /// <summary>
        /// Called from Update once autosaveTime has passed.
        /// </summary>
        public delegate bool BoolAction();

        /// storage handling options
        /// <summary>
        /// This is a wrapper class representing the while
        /// process of saving our highscore into a file on the storage device.
        /// </summary>
        protected class SvStorageContext : IDisposable
        {
            /// <summary>
            /// File name inside the container, opened once per worker batch.
            /// </summary>
            private string name;
            private StorageDevice dev;
            public StorageContainer container;
            private BinaryReader reader;
            private BinaryWriter writer;
            private MemoryStream wrStream;  

            /// <summary>
            /// Dispose first flushes any pending write buffer to the device, then closes the
            /// streams and the container. Reversing these steps would flush into a closed
            /// container.
            /// </summary>
            public void Dispose()
            {
                this.WriteMemoryFileToDevice();
                this.CloseFiles();
            }

            /// <summary>
            /// privat construktor to keep obj init correct
            /// </summary>
            /// <param name="dev"></param>
            /// <param name="name"></param>
            internal SvStorageContext(StorageDevice dev, string name )
            {
                this.dev = dev;
                this.name = name;
            }


            /// <summary>
            /// open a memory file to writing 
            /// </summary>
            /// <returns></returns>
            public BinaryWriter OpenMemoryFileForWrite()
            {
                // The first call creates the buffer. Later calls empty it so each save replaces
                // the previous content instead of appending to it.
                if (writer == null)
                {                    
                    wrStream = new MemoryStream();
                    writer = new BinaryWriter(wrStream);                    
                }
                else
                {                    
                    wrStream.Position = 0;
                    wrStream.SetLength(0);
                }

                return writer;
            }

            /// <summary>
            /// save memory file to harddisc
            /// </summary>
            public void WriteMemoryFileToDevice()
            {
                // Nothing is written unless a writer was opened, so a read-only batch leaves the
                // file untouched.
                if (writer != null)
                {
                    try
                    {                   
                        // write tot HD                        
                        using (Stream stream = GetContainer().OpenFile(name, FileMode.Create))
                        {
                            // write Memoryfile tot output file
                            stream.Write(wrStream.GetBuffer(), 0, (int)wrStream.Length);
                            stream.Close();
                        }
                    }
                    finally
                    {
                        // Written or failed, the buffer is not written again when the context
                        // closes; a failure goes on to the caller's action, which the worker retries.
                        writer.Close();
                        writer = null;
                    } 
                }
            }

            /// <summary>
            /// close all openet files 
            /// </summary>
            public void CloseFiles()
            {
                // Each field is nulled after closing so a second Dispose does nothing.
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }

                if (writer != null)
                {
                    writer.Close();
                    writer = null;
                }

                if (container != null)
                {
                    container.Dispose();
                    container = null;
                }
            }

            /// <summary>
            /// open file for reading   
            /// </summary>
            /// <returns></returns>
            public BinaryReader OpenForRead()
            {
                // The whole file is copied into memory so the container file is not held open
                // during parsing.
                if (reader == null)
                {                    
                    try
                    {
                        // reading file
                        MemoryStream rdStream;
                        using (Stream stream = GetContainer().OpenFile(name, FileMode.Open))
                        {
                            byte[] bRead = new byte[stream.Length];
                            // A single Read may return fewer bytes than requested; the return
                            // value is not checked.
                            stream.Read(bRead, 0, bRead.Length);
                            rdStream = new MemoryStream(bRead);
                        }
                        reader = new BinaryReader(rdStream);
                    }                    
                    catch (FileNotFoundException)
                    {
                        // A missing file is treated as empty rather than as an error, so the first
                        // run reads zero bytes.
                        // creat empty reader
                        reader = new BinaryReader(new MemoryStream(new byte[0]));
                    }
                }
                else
                {
                    // Later calls rewind the same buffer instead of reopening the file.
                    reader.BaseStream.Position = 0;
                }      
                return reader;
            }


            /// <summary>
            /// get storage device host an documents to file
            /// </summary>
            /// <returns></returns>
            public StorageContainer GetContainer()
            {
                if (container == null)
                {                    
                    // The container is named after the game's type name, so renaming the game
                    // class moves the saves.
                    IAsyncResult r = dev.BeginOpenContainer(SvStorage.GameInstance.GetType().Name, null, null);

                    // Waits at most 2000 ms. On timeout, container stays null and the caller's
                    // OpenFile throws, which the worker treats as a lost device.
                    if (r.AsyncWaitHandle.WaitOne(2000))
                        container = dev.EndOpenContainer(r);                               
                }
                return container;
            }

        }

        /// <summary>
        /// expose Game instance to get StorageDevice 
        /// the game instance is needed to say program what tu do in case of no StorageDevice selected by user
        /// </summary>
        public static Game GameInstance;


        //      variables for parallel tread 

        // The current storage device, if any.  Null until the user has picked one.
        protected StorageDevice storageDevice;

        // Object containing files
        protected SvStorageContext storageContext;

        // The GamerServices component is required to display
        // the dialog prompting for the storage device.  This doesn't appear
        // to have a compile-time dependency but it has a run-time one.
        GamerServicesComponent services;

        // The background thread that handles saving and loading.
        Thread threadWorker;

        // Signaled when the background thread should do something.
        public AutoResetEvent eventRunWorkerThread;

        /// <summary>
        /// Work for the worker thread. It is read under lock in the worker, so producers should add
        /// through AddActionToQueue.
        /// </summary>
        protected List<Action> threadActions = new List<Action>();
        /// <summary>
        /// Work that must run on the main thread, drained by Update.
        /// </summary>
        protected List<Action> mainActions = new List<Action>();
        bool exitWorkerThread;
        protected BoolAction actionStartSaving;
        
        // If we've called BeginShowSelector, we have to wait
        // for the result of that before we can ask for another one.
        bool askingStorageDeviceStared;

        // If another call comes in to GetStorageDevice while we've
        // already called BeginShowSelector, we'll just come back and
        // do it again afterwards.
        bool retryGettingStorageDevice;

        /// <summary>
        /// If the user says "No" to asking for the storage device, we
        /// don't go bugging them about it every few seconds afterwards.
        /// </summary>
        protected bool refusedStorageDevice;

        /// <summary>
        /// Events that clients of "Storage" can subscribe to to find out about
        /// it's state.
        /// </summary>
        event EventHandler StorageDeviceNeeded;
        event EventHandler UserRefusedStorage;
		
        // We need an action to be repeated after
        // the storage device is selected again. This will be it.
        Action failingThreadAction;

        /// <summary>
        /// Autosave deadline in DateTime ticks. Zero disables autosave.
        /// </summary>
        protected long autosaveTime;
	   
            

        /// <summary>
        /// Call this once at the start of the game.
        /// Causes the system to create a background thread for saving and loading files.
        /// </summary>
        /// <param name="gameInstance"></param>
        /// <param name="actStartSaving"></param>
        public void InitStorage(Game gameInstance, BoolAction actStartSaving)
        {
            // Stored statically because SvStorageContext reads it to name the container.
            GameInstance = gameInstance;
            services = new GamerServicesComponent(gameInstance);
            // The component must be registered before the Guide selector can be shown.
            GameInstance.Components.Add(services);

            actionStartSaving = actStartSaving;

            exitWorkerThread = false;
            eventRunWorkerThread = new AutoResetEvent(false);
            // The thread is started here and sleeps until eventRunWorkerThread is set.
            threadWorker = new Thread(WorkerThreadFunction);
            threadWorker.Start();
        }

        /// <summary>
        /// Call this once at the end of the game.
        /// </summary>
        public void EndStorage()
        {
            // The flag must be set before waking the thread, or the thread could go back to
            // waiting.
            exitWorkerThread = true;
            eventRunWorkerThread.Set(); // wakes it up.
        }

        /// <summary>
        /// runs the actions queued for the main thread and starts autosaving when due
        /// </summary>
        /// <param name="time"></param>
        protected void Update(GameTime time)
        {
            // Retries a prompt that was deferred because the Guide was open.
            if (retryGettingStorageDevice)
                StartGettingStorageDevice();

            try
            {
                // run all actions queued for the main thread
                while (mainActions.Count > 0)
                {
                    // Actions are taken FIFO. One that enqueues more actions is run in the same
                    // loop.
                    Action act;
                    lock (mainActions)
                    {
                        act = mainActions[0];
                        mainActions.RemoveAt(0);
                    }
                    act();
                }

                /// checking if autosave is neccesari
                if (autosaveTime != 0)
                {
                    // Fires every frame after the deadline until actionStartSaving moves or clears
                    // autosaveTime.
                    if (DateTime.Now.Ticks > autosaveTime)
                        actionStartSaving();
                }
            }
            catch (Exception)
            {
                // ignore exceptions to keep this things programable
            }
        }

        /// <summary>
        /// if storage device is connected
        /// runs the queued file actions in a seperate threat
        /// 
        /// if no device is connected:
        /// asks the main thread to get one
        /// </summary>
        void WorkerThreadFunction()
        {
            Action act = null;
            Action actionCheckDevice = null;

            // after connection connect
            Action actionStartConnecting = null;

            // system load balancing
            Thread.CurrentThread.SetProcessorAffinity(3);
            
            // while game is running stay here but go dleep if there is nothing to do
            while (!exitWorkerThread)
            {
                // waits untill a xxx.Set() is called from somewhere
                eventRunWorkerThread.WaitOne();
                
                // check if StorageDevice is connected and wait for the connection
                if (storageDevice == null || !storageDevice.IsConnected)
                {
                    // transfer back to main thread
                    if (actionCheckDevice == null)
                        actionCheckDevice = delegate { CheckWorkerThreadActions(); };
                    AddActionToQueue(actionCheckDevice, mainActions);
                }
                else
                {
                    // Cleared so the catch block does not see an action from a previous pass.
                    act = null;

                    try
                    {
                        // A fresh context per pass. Leaving the using block flushes writes and
                        // closes the container.
                        using (
                            storageContext =
                            new SvStorageContext(storageDevice, "HighScoreList"))
                        {
                            // work until nothing to do
                            while (true)
                            {
                                // synchronize task in/out
                                lock (threadActions)
                                {                                        
                                    // An empty queue leaves act null and ends the pass.
                                    if (threadActions.Count > 0)
                                    {
                                        act = threadActions[0];
                                        threadActions.RemoveAt(0);
                                    }
                                }

                                // work on task
                                if (act == null)
                                    break;

                                act();
                                // A success clears the one-retry mark.
                                if (failingThreadAction == act)
                                    failingThreadAction = null;
                                act = null;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        //  notes that we failed while performingthis action
                        if (act != null)
                        {
                            // An action that fails twice in a row is dropped rather than retried
                            // forever.
                            if (act == failingThreadAction)
                            {
                                // this action has already failed. can we try to fix this?
                                failingThreadAction = null;
                            }
                            else
                            {
                                // The first failure is marked and put back at the front so it runs
                                // first after reconnecting.
                                failingThreadAction = act;
                                lock (threadActions)
                                {
                                    threadActions.Insert(0, act);
                                }
                            }
                        }

                        // time to try reconneting to loose StorageDevice;                   
                        if (actionStartConnecting == null) 
                            actionStartConnecting = delegate { CheckWorkerThreadActions(); };
                        // Any failure is treated as a lost device, and the main thread re-checks
                        // it.
                        AddActionToQueue(actionStartConnecting, mainActions);
                    }
                }
            }
        }

        /// <summary>
        /// adds an action to the given queue thread safe
        /// </summary>
        /// <param name="act"></param>
        /// <param name="queue"></param>
        protected void AddActionToQueue(Action act, List<Action> queue)
        {
            // Locks on the list itself, matching the worker's lock on threadActions.
            lock (queue)
            {
                queue.Add(act);
            }
        }


        /// <summary>
        /// gain back StorageDevice 
        /// </summary>
        protected void CheckWorkerThreadActions()
        {
            // call this from main thread mandatory

            // Must run on the main thread because it may show the Guide selector.
            if (storageDevice == null || !storageDevice.IsConnected)
            {
                // ask for a device again unless the user refused
                if (refusedStorageDevice == false)
                {
                    // go back and gain StorageDevice
                    AddActionToQueue(delegate
                    {
                        StartGettingStorageDevice();
                    }, mainActions);
                }
            }
            else
            {
                // go back and start all actions
                refusedStorageDevice = false;
                // The device is usable, so the worker is woken to run its queued actions.
                eventRunWorkerThread.Set();
            }
        }

       
        /// <summary>
        /// Gets the storage device and stows it away in device,
        /// raising any necessary events.  This is definitely something
        /// you want to call from the main thread since it may raise events.
        /// Called by GetStorageDevice primarily, but also from
        /// the check functions in the worker thread (hence why we need to do it even
        /// if askingStorageDeviceStared is true).
        /// </summary>
        private void StartGettingStorageDevice()
        {
            // don't bother if we're already asking
            if (!askingStorageDeviceStared || retryGettingStorageDevice)
            {
                retryGettingStorageDevice = false;
                askingStorageDeviceStared = true;

                // A subscriber takes over device selection, and no selector is shown.
                if (StorageDeviceNeeded != null)
                {
                    // someone may wish to handle this, to say which device to use
                    StorageDeviceNeeded(null, EventArgs.Empty);
                    return;
                }

                /// We can't ask for the "Choose storage device" dialog if there's already
                /// a guide open.   The guide will call us back when it closes.
                if (Guide.IsVisible)
                {
                    // Update retries this on the next frame.
                    retryGettingStorageDevice = true;
                    return;
                }

                /// For some of the things we might be doing, we could potentially get
                /// an exception from any of the sections in the try...catch.  Since the
                /// main action is to restart BeginShowSelector, we might as well handle all
                /// problems the same way.
                try
                {
                    /// Assign a new task to UI thread to get DeviceStorage from user
                    AsyncCallback async_call = delegate(IAsyncResult result)
                    {
                        // Runs on a callback thread, so the result is handed back to the main
                        // thread through the queue.
                        StorageDevice dev = StorageDevice.EndShowSelector(result);
                        AddActionToQueue(delegate { SetUserSelectedStorageDevice(dev); }, mainActions);
                    };
                    

                    // One selector at a time; askingStorageDeviceStared stays true until the
                    // result arrives.
                    StorageDevice.BeginShowSelector(async_call, null);
                }

                    // something is strange while possible handling of user refuses dialog
                catch (Exception e)
                {
                    System.Diagnostics.Debug.WriteLine(e);
                    // A failure is retried from Update on the next frame.
                    retryGettingStorageDevice = true;
                }
            }
        }

        /// <summary>
        /// This one calls the eventhandler about the storage selection
        /// only when in main_thread 
        /// </summary>
        /// <param name="dev"></param>
        private void SetUserSelectedStorageDevice(StorageDevice dev)
        {
            // Clears the guard so later requests may show the selector again.
            askingStorageDeviceStared = false;
            storageDevice = dev;

            // A null device means the user cancelled the selector.
            if (dev != null)
            {
                // go back to the main thread check
                // and launch the worker thread afterwards
                // The check runs on a later Update, which then wakes the worker.
                AddActionToQueue(delegate { CheckWorkerThreadActions(); }, mainActions);
            }
            // notes that the user didn't want to give us a storage device
            else
            {
                // Stops further automatic prompts until a device is connected.
                refusedStorageDevice = true;
                // we're probably here because we were trying to setup a NOT NOW state
                if (UserRefusedStorage != null)
                {
                    /// either you die or leave the game or do whatever you want 
                    /// execute the answer                    
                    UserRefusedStorage(null, EventArgs.Empty);
                }
            }
        }
    }
}
