/*
 * Declares the enums and interfaces that JaldaLin pages and services share. The enums name UI
 * modes, service and radio states, update results and wizard steps. The interfaces cover color
 * sheets, the program editor, acknowledgement observers, broadcasters, updaters and peer transfer.
 * None of these types holds state or logic; implementers supply the behavior. Several interfaces
 * extend others, so an implementer of the derived interface must also meet the base contract.
 */
using Selmerel;
using System;
using JaldaLin.Modules.LightMixer;
using JaldaLin.Modules.Ledswarm;
using JaldaLin.Video;
using Xamarin.Essentials;
using Xamarin.Forms;
using Page = Xamarin.Forms.Page;
using Selmerel.Keypad;
using Selmerel.Logic.UI.Pages;
using JaldaLin.Modules.KeypadPairing;
using JaldaLin.Pages;
using Udp = Selmerel.Base.Udp;
using Timer = Selmerel.Base.Timer;
using ScanView = Selmerel.ScanTool.ScanView;
using Microsoft.AppCenter.Crashes;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JaldaLin
{
    public enum ColorSelectorSheet
    {
        ColorWheel,
        FavoritesList,
        IndexColorsList,
        HSIEditor,
        FavoriteColorEditor
    }

    public enum MapViewMode
    {
        Normal,
        Unlocked,
        EditBackground
    }

    public interface IBrightnessTab
    {
        void AddElementControls(int rowIndex, params View[] controls);
        void AddElementControls(int rowIndex, Label label, params View[] controls);
        void SendValue(ITarget target, float value);
    }
    
    public interface IColorSelectorSheet
    {
        void UpdateCurrentColor();
    }

    public interface IColorEditorSheet
    {
        void Save();
    }

    /// <summary>
    /// Extends IColorSelectorSheet, so a sheet implementing it must provide both Update and
    /// UpdateCurrentColor.
    /// </summary>
    public interface IEditableSheet : IColorSelectorSheet
    {
        void Update();
    }

    /// <summary>
    /// Also builds on IColorSelectorSheet; IsSorted only reports, while Sort is the member that
    /// acts.
    /// </summary>
    public interface ISortableSheet : IColorSelectorSheet
    {
        bool IsSorted { get; }
        void Sort();
    }

    public interface IColorSelector
    {
        IEditor Editor { get; }
        TrueColor SelectedTrueColor { get; }
        IColor SelectedColor { get; set; }
        
        bool CanUpdateColor();
        void UpdateColor();
        void SelectColor(IColor color);
    }

    public interface IColorHolder
    {
        TrueColor SelectedColor { get; }

        bool CanUpdateColor();
        void UpdateColor();

        /// <summary>
        /// The explicit public modifier on an interface member needs C# 8 or later; interface
        /// members are public by default, so it changes nothing.
        /// </summary>
        public Task ScrollToColorSelector();
    }

    public interface ITargetsView
    {
        void OnAppeared();
        void OnDisappearing();
        void ReloadData();
    }

    public interface ITargetsGridView
    {
        bool WaitNewItemsPosition { get; set; }
        void AddEmptyPage(bool next);
        void RemoveCurrentPage();
    }
    
    public interface ITargetsAdminView
    {
        bool ArrangeMode { get; }

        void StartArrangeMode();
        void EndArrangeMode();
        void RemoveSelectedTargets();
    }

    public interface IUpdatePage2Content
    {
        void Refresh();
    }

    /// <summary>
    /// UpdateItems takes its choices as integer keys paired with display strings, and ValueChanged
    /// carries no arguments, so handlers read Value themselves.
    /// </summary>
    public interface IDmxInputSelectComboBox
    {
        int Value { get; set; }
        int AlwaysSelectableValue { get; set; }

        event Action ValueChanged;
        void UpdateItems(Dictionary<int, string> values);
    }

    public interface IDmxAddressControl
    {
        /// <summary>
        /// Both event arguments are nullable, like Value itself, so handlers must accept null for
        /// either.
        /// </summary>
        event Action<int?, int?> ValueChanged;

        int? Value { get; set; }
        int Step { get; set; }
    }

    public interface IAckObserver {
        void OnAckReceived(AckData ack);
    }

    /// <summary>
    /// Receives a whole AckDataList in one call, where IAckObserver gets one AckData at a time.
    /// </summary>
    public interface IAckObserver2 {
        void OnAcksReceived(AckDataList acks);
    }

    /// <summary>
    /// Implicit values run from 0 for Offline to 4 for Online in declared order; inserting a member
    /// shifts every later value.
    /// </summary>
    public enum CoreServiceState {
        Offline,

        Initializing,

        VersionReceived,

        ReadyForOnline,

        Online,
    }

    /// <summary>
    /// RF_LINK_RX_IDLE comes after RF_LINK_UNDEF, so its implicit value is 4 and it does not sit
    /// next to RF_LINK_RX at 2.
    /// </summary>
    public enum CoreServiceRfLink {
        RF_LINK_TX_IDLE,
        RF_LINK_TX,
        RF_LINK_RX,
        RF_LINK_UNDEF,
        RF_LINK_RX_IDLE
    }

    /// <summary>
    /// Because ILightsObserver extends IAckObserver, a lights observer can also be registered
    /// through AddObserver.
    /// </summary>
    public interface IAckReceiver {
        void AddObserver(IAckObserver listener);
        void RemoveObserver(IAckObserver listener);

        void Start();
        void Stop();
        void FastMode();

        /// <summary>
        /// Unlike Start and Stop, this returns a Task, so a caller can await the completion of this
        /// one read.
        /// </summary>
        Task JustReadAcks();

        void SetLightsObserverMode(LightsObserverMode mode);
        void DelayLightsObserver();
    }

    public interface ICoreServiceInformer {
        void Start();
        void Stop();
    }

    public interface IBridgeLightObserver {
        void DeleteUuids();
        void SetDelay(int time);
    }

    /// <summary>
    /// Each member has an explicit value from 0x00 to 0x0D, so a numeric code cast to this enum
    /// keeps its member even if declarations are reordered. Any other number casts to an unnamed
    /// value without error.
    /// </summary>
    public enum BridgeUpdateResult {
        None                    = 0x00,
        Success                 = 0x01,
        Resource                = 0x02,
        FileName                = 0x03,
        FlashTest               = 0x04,
        Size                    = 0x05,
        Write                   = 0x06,
        IncorrectSize           = 0x07,
        Crc                     = 0x08,
        Timeout                 = 0x09,
        UserBreak               = 0x0A,
        Disconnected            = 0x0B,
        PowerCycleTimeout       = 0x0C,
        Exhausted               = 0x0D,
    }

    /// <summary>
    /// Backed by ushort, so every code fits in 16 bits; the values 0xfff0 to 0xfff8 sit near the
    /// top of that range.
    /// </summary>
    public enum filetransfer_socket_error_e : ushort {
        FILETRANSFER_ERROR_NOT_DEFINED                  = 0xfff0,
        FILETRANSFER_ERROR_SOCKET_NOT_INITIALIZED       = 0xfff1,
        FILETRANSFER_ERROR_WRONG_TRANSFER_ID            = 0xfff2,
        FILETRANSFER_ERROR_WRONG_CHUNK_NUMBER           = 0xfff3,
        FILETRANSFER_ERROR_CHUNK_NOT_AVAILABLE          = 0xfff4,
        FILETRANSFER_ERROR_FILE_SIZE_ZERO               = 0xfff5,
        FILETRANSFER_ERROR_CODE_1                       = 0xfff6,
        FILETRANSFER_ERROR_CODE_2                       = 0xfff7,
        FILETRANSFER_ERROR_CODE_3                       = 0xfff8,
    }

    /// <summary>
    /// NONE is -1, outside the 0 to 3 range of the other members, so it cannot collide with any of
    /// them.
    /// </summary>
    public enum BridgeUpdateDelay {
        NONE = -1,
        Later = 0,
        ReminIn1Hour = 1,
        RemindIn24Hours = 2,
        Install = 3,
    }

    public interface IBridgeUpdateListener {
        void OnProgress(int progress, int size, string info);
        void OnFormatting(int progress);
        void OnFinish(BridgeUpdateResult result);
    }

    /// <summary>
    /// These are int constants rather than an enum, so they can be used directly wherever an int is
    /// expected. The numbering has gaps: 6 to 28, 40 and 43 have no name. MaxIndex, at 100, sits
    /// well above the highest named index, 45.
    /// </summary>
    public static class EditorElementIndex
    {
        public const int ProgramName = 0;
        public const int EffectGroup = 1;
        public const int EffectName = 2;
        public const int Effect = 3;
        public const int EffectEditor = 4;
        public const int Layers = 5;

        public const int AddLayers = 29;
        public const int LayersDebugElement = 30;
        public const int LayersSeparatorElement = 31;
        public const int ColorChangerSeparator = 32;

        public const int Emphasis = 33;
        public const int Softness = 34;
        public const int Autobpm = 35;
        public const int MoveSeparator = 36;

        public const int FadeIn = 37;
        public const int FadeInSpeed = 38;
        public const int Speed = 39;

        public const int CrossfadeIn = 41;
        public const int Strobe = 42;

        public const int Brightness = 44;
        public const int Flash = 45;

        public const int MaxIndex = 100;
    }

    public interface IEditor
    {
        IProgram Program { get; }
        void ColorUpdated();
        void SetScrollable(bool scrollable);

        bool IsEffectInGroupSelectedByUser { get; set; }

        double AbsoluteY { get; }
        double Height { get; }

        void AddView(View view);

        /// <summary>
        /// Each overload puts its params array last, as C# requires, so spacing and DoubleLabel are
        /// chosen by overload rather than by default arguments.
        /// </summary>
        void AddElementControls(int rowIndex, params View[] controls);
        void AddElementControls(int rowIndex, double spacing, params View[] controls);
        void AddElementControls(int rowIndex, DoubleLabel labels, params View[] controls);
        void AddElementControls(int rowIndex, double spacing, DoubleLabel label, params View[] controls);
        void RemoveElementControls(params View[] controls);

        void UpdateProgramEffect(int effectId);
        void OnProgramUpdated(EditorElement sender);

        /// <summary>
        /// With both defaults, ScrollToControl() is a legal call. A call with an int argument
        /// resolves to the index overload, because that overload's index parameter has no default.
        /// </summary>
        Task ScrollToControl(Element element = null, bool animate = false);
        Task ScrollToControl(int index, bool animate = false);

        void TransmitFullProgram();
        void TransmitProgram();
        void TransmitProgramForChaserConfig();

        void TransmitProgramThrottled(bool sendFull);

        // Layers
        bool AddLayer(bool withCall);
        void RemoveLayer(LayerElement layerElement);
        void ToggleEditor(LayerElement layerElement, LayerEditorType editorType);
        bool OnStartLayerChange(LayerElement layerElement);
        void OnLayerChanged(ILayer layer, LayerParam parameter);
        void HighlightLayer(LayerElement layer);

        LayerGeometryEditorElement FindLayerGeometryEditor(ILayer layer);
        LayerEditorElement FindLayerEditor();
        bool IsLastHighlightedLayer(ILayer layer);

        bool CanSave();
    }

    public enum LayerEditorType
    {
        None,
        Effect,
        Geometry,
        ColorEditor
    }

    /// <summary>
    /// It has no access modifier, so it is internal and usable only inside this assembly, unlike
    /// the public types around it.
    /// </summary>
    enum LayerTouchType
    {
        None,
        StartEdit,
        LengthEdit
    }

    public enum LayerTransmitPackageType
    {
        Null,
        Call,
        Edit
    }

    public interface IMultiUuidObserver {
        void Start(IEnumerable<BoxCommand> commands);
        void Stop();

        IEnumerable<BoxCommand> GetRetryCommands();
    }

    public interface IFirmwareBroadcaster {
        void Init();
        void Activate();
        void Deactivate();

        bool IsWorking { get; }
        bool IsWaitingForLightsRebooting { get; }

        void Stop();
        Task Run(FirmwareBroadcastTask task);

        void RebootLights();
    }

    public interface ILayersBroadcaster
    {
        bool IsWorking { get; }

        void Start();
        void Stop();

        void RunBroadcast();
        void CancelBroadcast();
    }

    public enum LayersBroadcastStates
    {
        Idle,
        Starting,
        WaitingForId,
        SendingChunks,
        Finishing
    }

   
    public interface ILegacyUpdater {
        bool IsWorking { get; }

        void StopMagicPacket();
        void StartMagicPacket();
        void SetProgress(int progress);

        void LoadUpdate(LegacyContext context);
        bool ContextValid();

        void StartUpload();
        void StopUpload();

        event Action<LegacyProgress> ProgressChanged;
    }

    /// <summary>
    /// Inherits OnAckReceived from IAckObserver, so implementers receive acks as well as the Start,
    /// Delay, Stop and SetMode calls.
    /// </summary>
    public interface ILightsObserver : IAckObserver {
        void Start();
        void Delay();
        void Stop();
        void SetMode(LightsObserverMode mode);
    }

    public interface ICrmxStatusListener {
        void OnInfoResponse_127(bool changed);
    }

    public enum UpdateType {
        NormalProcess,
        NewProcessWithVisualFeedback,
        NewProcessWithoutVisualFeedback
    }


    /// <summary>
    /// There is no Step4 member, so the implicit values drift from the names. Step3_Question3 is 3,
    /// but Step5_Question5_OnlyVersionGroupsWithBulbs is 4 and Step8_Question6_Results is 7.
    /// </summary>
    public enum UpdateWizardStep
    {
        Step_0,
        Step1_Question1,
        Step2_Question2,
        Step3_Question3,
        Step5_Question5_OnlyVersionGroupsWithBulbs,
        Step6_Question5b_VersionToInstallSelect,
        Step7_Progress,
        Step8_Question6_Results
    }


    /// <summary>
    /// Values are explicit, starting at 100 and running to 104, so they stay fixed if members are
    /// reordered.
    /// </summary>
    public enum BleCommandParam
    {
        TransferOffer = 100,
        TransferAccept = 101,
        TransferDataChunk = 102,
        TransferStatus = 103,
        TransferStop = 104
    }

    public interface IPeerScanner {
        void Start();
        void Stop();
        event Action<Peer> Discovered;
    }

    public interface IPeerAdvertiser {
        void Start();
        void Stop();
    }

    /// <summary>
    /// Received config arrives as a raw byte array through ConfigReceived, and StateChanged carries
    /// only a bool.
    /// </summary>
    public interface IPeerConfigReceiver {
        event Action<byte[]> ConfigReceived;
        event Action<bool> StateChanged;

        void Start();
        void Stop();
    }

    /// <summary>
    /// Takes the target as a string address and returns a Task that callers can await.
    /// </summary>
    public interface IPeerConfigSender {
        Task Send(string address, byte[] bytes);
    }
}
