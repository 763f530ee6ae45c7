// Stand-in for the NTwain TWAIN library together with the scanner and its TWAIN driver, which
// can't be had here. It offers only the members the program calls. One data source, named as the
// program expects, "scans" the image file named by SCANNER_STUB_PAGE (unset: a blank white A4 page
// at 75 dpi) into the raw file the program set up, as 24-bit colour, or as 8-bit gray when
// SCANNER_STUB_GRAY=1. SCANNER_STUB_UNPLUGGED=1 makes opening the source fail. The capabilities the
// program sets are kept in DataSource.CapabilityValues.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using NTwain.Data;

namespace NTwain.Data
{
    public enum DataGroups : uint { Control = 1, Image = 2, Audio = 4 }
    public enum ReturnCode : ushort { Success = 0, Failure = 1, CheckStatus = 2, Cancel = 3, XferDone = 6 }
    public enum FileFormat : ushort { Tiff = 0, Pict = 1, Bmp = 2 }
    public enum CapabilityId : ushort { ICapXferMech = 0x103, ICapImageFileFormat = 0x110c }
    public enum ItemType : ushort { Int8 = 0, Int16 = 1, Int32 = 2, UInt8 = 3, UInt16 = 4, UInt32 = 5, Bool = 6 }
    public enum XferMech : ushort { Native = 0, File = 1, Memory = 2 }

    public class TWIdentity
    {
        public string ProductName { get; private set; }
        public DataGroups DataGroup { get; private set; }

        public static TWIdentity CreateFromAssembly(DataGroups supportedGroups, Assembly assembly)
        {
            return new TWIdentity { DataGroup = supportedGroups, ProductName = assembly == null ? "" : assembly.GetName().Name };
        }
    }

    public class TWSetupFileXfer
    {
        public string FileName { get; set; }
        public FileFormat Format { get; set; }
        public short VRefNum { get; set; }
    }

    public struct TWOneValue
    {
        public uint Item { get; set; }
        public ItemType ItemType { get; set; }
    }

    public class TWCapability : IDisposable
    {
        public CapabilityId Id { get; private set; }
        public TWOneValue Value { get; private set; }

        public TWCapability(CapabilityId id, TWOneValue value)
        {
            Id = id;
            Value = value;
        }

        /// <summary>
        /// Dispose frees nothing in this stub, unlike NTwain's TWCapability, which releases the
        /// unmanaged memory holding its value.
        /// </summary>
        public void Dispose() { }
    }
}

namespace NTwain
{
    public enum SourceEnableMode { NoUI = 0, ShowUI = 1, ShowUIOnly = 2 }

    public class TwainException : Exception
    {
        public TwainException(string message) : base(message) { }
    }

    public class PlatformInfo
    {
        public static readonly PlatformInfo Current = new PlatformInfo();
        public readonly Logger Log = new Logger();

        public class Logger
        {
            public void Info(string message)
            {
                if (Environment.GetEnvironmentVariable("SCANNER_STUB_LOG") == "1") Console.Error.WriteLine("NTwain: " + message);
            }
        }
    }

    public class DataTransferredEventArgs : EventArgs
    {
        public IntPtr NativeData { get; internal set; }
        /// <summary>
        /// This stub always returns null here, unlike NTwain, which reads the native image in
        /// NativeData into a stream.
        /// </summary>
        public Stream GetNativeImageStream() { return null; }
    }

    public class TransferReadyEventArgs : EventArgs
    {
        public bool CancelAll { get; set; }
    }

    public class TransferErrorEventArgs : EventArgs
    {
        public Exception Exception { get; internal set; }
    }

    public class TwainSession : IEnumerable<DataSource>
    {
        private readonly List<DataSource> _sources = new List<DataSource>();
        private int _state = 1;

        public TwainSession(TWIdentity appId)
        {
            _state = 2;
            // The session lists one fixed source from the start in this stub, whereas NTwain gets
            // its sources from the TWAIN data source manager.
            _sources.Add(new DataSource(this, "Torviza ScanWizard Cubi (TWAIN)"));
        }

        public event EventHandler StateChanged;
        public event EventHandler<TransferErrorEventArgs> TransferError;
        public event EventHandler<DataTransferredEventArgs> DataTransferred;
        public event EventHandler SourceDisabled;
        public event EventHandler<TransferReadyEventArgs> TransferReady;

        public SynchronizationContext SynchronizationContext { get; set; }
        public DataSource CurrentSource { get; internal set; }
        public int State
        {
            get { return _state; }
            internal set
            {
                if (_state == value) return;
                _state = value;
                Raise(() => { if (StateChanged != null) StateChanged(this, EventArgs.Empty); });
            }
        }

        public ReturnCode Open()
        {
            if (State >= 3) return ReturnCode.Failure;
            State = 3;
            return ReturnCode.Success;
        }

        public ReturnCode Close()
        {
            if (State != 3) return ReturnCode.Failure;
            State = 2;
            return ReturnCode.Success;
        }

        public void ForceStepDown(int targetState)
        {
            if (CurrentSource != null && targetState < 4) { CurrentSource = null; }
            if (State > targetState) State = targetState;
        }

        public IEnumerator<DataSource> GetEnumerator() { return _sources.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        internal void Raise(Action action)
        {
            if (SynchronizationContext != null) SynchronizationContext.Send(_ => action(), null);
            else action();
        }

        internal void Post(Action action)
        {
            if (SynchronizationContext != null) SynchronizationContext.Post(_ => action(), null);
            else action();
        }

        internal bool OnTransferReady()
        {
            TransferReadyEventArgs args = new TransferReadyEventArgs();
            if (TransferReady != null) TransferReady(this, args);
            return !args.CancelAll;
        }

        internal void OnDataTransferred()
        {
            if (DataTransferred != null) DataTransferred(this, new DataTransferredEventArgs { NativeData = IntPtr.Zero });
        }

        internal void OnTransferError(Exception ex)
        {
            if (TransferError != null) TransferError(this, new TransferErrorEventArgs { Exception = ex });
        }

        internal void OnSourceDisabled()
        {
            if (SourceDisabled != null) SourceDisabled(this, EventArgs.Empty);
        }
    }

    public class DataSource
    {
        private readonly TwainSession _session;

        internal DataSource(TwainSession session, string name)
        {
            _session = session;
            Name = name;
            Capabilities = new CapabilitySet();
            DGControl = new ControlGroup(this);
        }

        public string Name { get; private set; }
        public CapabilitySet Capabilities { get; private set; }
        public ControlGroup DGControl { get; private set; }
        /// <summary>The capabilities the program set on the scanner, by id, with their last value.</summary>
        public Dictionary<CapabilityId, uint> CapabilityValues = new Dictionary<CapabilityId, uint>();
        /// <summary>The file that the next page is written to.</summary>
        public string XferFileName { get; internal set; }

        public ReturnCode Open()
        {
            if (_session.State != 3 || Environment.GetEnvironmentVariable("SCANNER_STUB_UNPLUGGED") == "1") return ReturnCode.Failure;
            _session.CurrentSource = this;
            _session.State = 4;
            return ReturnCode.Success;
        }

        public ReturnCode Close()
        {
            if (_session.State != 4) return ReturnCode.Failure;
            _session.CurrentSource = null;
            _session.State = 3;
            return ReturnCode.Success;
        }

        /// <summary>
        /// Acquires one page, with or without the driver's UI: the events follow through the
        /// session's SynchronizationContext once the caller is back in its message loop.
        /// </summary>
        public ReturnCode Enable(SourceEnableMode mode, bool modal, IntPtr windowHandle)
        {
            if (_session.State != 4) throw new TwainException("The data source is not open.");
            _session.State = 5;
            _session.Post(Acquire);
            return ReturnCode.Success;
        }

        /// <summary>
        /// The stub runs states 6 and 7 and back to 4 in this one call and writes the page itself.
        /// With NTwain, the driver reports each transfer, and the state follows it.
        /// </summary>
        private void Acquire()
        {
            if (_session.OnTransferReady())
            {
                _session.State = 6;
                try
                {
                    _session.State = 7;
                    RawPage.Write(XferFileName, Environment.GetEnvironmentVariable("SCANNER_STUB_PAGE"), Environment.GetEnvironmentVariable("SCANNER_STUB_GRAY") == "1");
                    _session.OnDataTransferred();
                }
                catch (Exception ex)
                {
                    _session.OnTransferError(ex);
                }
            }
            _session.State = 5;
            _session.State = 4;
            _session.OnSourceDisabled();
        }

        internal ReturnCode SetCapability(TWCapability cap)
        {
            // Every value is accepted and kept, and Success is returned. With NTwain the value
            // goes to the driver, which can refuse it.
            CapabilityValues[cap.Id] = cap.Value.Item;
            PlatformInfo.Current.Log.Info(string.Format("Capability 0x{0:x4} set to {1}", (ushort)cap.Id, cap.Value.Item));
            return ReturnCode.Success;
        }
    }

    public class CapabilitySet
    {
        /// <summary>
        /// IsSupported is fixed to true in this stub; NTwain asks the source whether it supports
        /// the capability.
        /// </summary>
        public readonly CapabilitySupport CapUIControllable = new CapabilitySupport { IsSupported = true };
    }

    public class CapabilitySupport
    {
        public bool IsSupported { get; internal set; }
    }

    public class ControlGroup
    {
        internal ControlGroup(DataSource source)
        {
            Capability = new CapabilityTriplet(source);
            SetupRawFileXfer = new SetupFileXferTriplet(source);
        }

        public CapabilityTriplet Capability { get; private set; }
        public SetupFileXferTriplet SetupRawFileXfer { get; private set; }
    }

    public class CapabilityTriplet
    {
        private readonly DataSource _source;
        internal CapabilityTriplet(DataSource source) { _source = source; }

        public ReturnCode Set(TWCapability capability) { return _source.SetCapability(capability); }
        public ReturnCode MiiSetCurrent(TWCapability capability) { return _source.SetCapability(capability); }
    }

    public class SetupFileXferTriplet
    {
        private readonly DataSource _source;
        internal SetupFileXferTriplet(DataSource source) { _source = source; }

        public ReturnCode CustomSet(TWSetupFileXfer setup)
        {
            _source.XferFileName = setup.FileName;
            return ReturnCode.Success;
        }
    }

    /// <summary>
    /// Writes a page in the scanner's raw format: the 608-byte header (Pack 1, version 1), then
    /// the rows unpadded, R,G,B for colour or one byte a pixel for gray.
    /// </summary>
    internal static class RawPage
    {
        public static void Write(string rawFileName, string pageFile, bool gray)
        {
            using (Bitmap page = string.IsNullOrEmpty(pageFile) ? BlankPage() : new Bitmap(pageFile))
            using (BinaryWriter w = new BinaryWriter(File.Create(rawFileName)))
            {
                int width = page.Width, height = page.Height;
                int dpi = (int)Math.Round(page.HorizontalResolution);
                int bpp = gray ? 1 : 3;
                w.Write((uint)608);
                w.Write((byte)1);
                w.Write((byte)0);
                w.Write(Fixed("Torviza", 64));
                w.Write((ushort)(bpp * 8));
                w.Write((ushort)(gray ? 0 : 1));
                w.Write((uint)(width * bpp));
                w.Write((uint)width);
                w.Write((uint)height);
                w.Write((uint)dpi);
                w.Write((uint)dpi);
                w.Write((ushort)0);
                w.Write(new byte[256]);
                w.Write(new byte[256]);
                // The page's pixels as 24-bit B,G,R rows, written as R,G,B or gray.
                using (Bitmap rgb = new Bitmap(width, height, PixelFormat.Format24bppRgb))
                {
                    using (Graphics g = Graphics.FromImage(rgb)) g.DrawImage(page, 0, 0, width, height);
                    BitmapData data = rgb.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                    byte[] bgr = new byte[width * 3], row = new byte[width * bpp];
                    for (int y = 0; y < height; y++)
                    {
                        Marshal.Copy(IntPtr.Add(data.Scan0, y * data.Stride), bgr, 0, bgr.Length);
                        for (int x = 0; x < width; x++)
                        {
                            byte b = bgr[3 * x], gr = bgr[3 * x + 1], r = bgr[3 * x + 2];
                            if (gray) row[x] = (byte)((r * 299 + gr * 587 + b * 114) / 1000);
                            else { row[3 * x] = r; row[3 * x + 1] = gr; row[3 * x + 2] = b; }
                        }
                        w.Write(row);
                    }
                    rgb.UnlockBits(data);
                }
            }
        }

        private static Bitmap BlankPage()
        {
            Bitmap page = new Bitmap(620, 877);
            page.SetResolution(75, 75);
            using (Graphics g = Graphics.FromImage(page)) g.Clear(Color.White);
            return page;
        }

        private static byte[] Fixed(string text, int size)
        {
            byte[] bytes = new byte[size];
            Encoding.ASCII.GetBytes(text, 0, Math.Min(text.Length, size - 1), bytes, 0);
            return bytes;
        }
    }
}
