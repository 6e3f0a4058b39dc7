namespace TelneVia.UFM02Dashboard.Localization {
    
    
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde automatisch von der StronglyTypedResourceBuilder-Klasse
    // über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Namen hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen Sie ResGen
    // mit der Option /str erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TelneVia.UFM02Dashboard.Localization.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AboutWindowAt2Link {
            get {
                return ResourceManager.GetString("AboutWindowAt2Link", resourceCulture);
            }
        }
        
        public static string AboutWindowAt2Text {
            get {
                return ResourceManager.GetString("AboutWindowAt2Text", resourceCulture);
            }
        }
        
        public static string AboutWindowAt2VisitUsText {
            get {
                return ResourceManager.GetString("AboutWindowAt2VisitUsText", resourceCulture);
            }
        }
        
        public static string AboutWindowLatestVersionLink {
            get {
                return ResourceManager.GetString("AboutWindowLatestVersionLink", resourceCulture);
            }
        }
        
        public static string AboutWindowLatestVersionText {
            get {
                return ResourceManager.GetString("AboutWindowLatestVersionText", resourceCulture);
            }
        }
        
        public static string AboutWindowLicenseLinkText {
            get {
                return ResourceManager.GetString("AboutWindowLicenseLinkText", resourceCulture);
            }
        }
        
        public static string AboutWindowProductsLink {
            get {
                return ResourceManager.GetString("AboutWindowProductsLink", resourceCulture);
            }
        }
        
        public static string AboutWindowProductsText {
            get {
                return ResourceManager.GetString("AboutWindowProductsText", resourceCulture);
            }
        }
        
        public static string AboutWindowReleaseNotesLinkText {
            get {
                return ResourceManager.GetString("AboutWindowReleaseNotesLinkText", resourceCulture);
            }
        }
        
        public static string AboutWindowSubheadline {
            get {
                return ResourceManager.GetString("AboutWindowSubheadline", resourceCulture);
            }
        }
        
        public static string AboutWindowText {
            get {
                return ResourceManager.GetString("AboutWindowText", resourceCulture);
            }
        }
        
        public static string AboutWindowTitle {
            get {
                return ResourceManager.GetString("AboutWindowTitle", resourceCulture);
            }
        }
        
        public static string AS6031_AmplitudeMeasurementCalibrationRate {
            get {
                return ResourceManager.GetString("AS6031.AmplitudeMeasurementCalibrationRate", resourceCulture);
            }
        }
        
        public static string AS6031_AmplitudeMeasurementCalibrationRate_Disabled {
            get {
                return ResourceManager.GetString("AS6031.AmplitudeMeasurementCalibrationRate.Disabled", resourceCulture);
            }
        }
        
        public static string AS6031_AmplitudeMeasurementCalibrationRate_T_1 {
            get {
                return ResourceManager.GetString("AS6031.AmplitudeMeasurementCalibrationRate.T_1", resourceCulture);
            }
        }
        
        public static string AS6031_AmplitudeMeasurementCalibrationRate_T_2 {
            get {
                return ResourceManager.GetString("AS6031.AmplitudeMeasurementCalibrationRate.T_2", resourceCulture);
            }
        }
        
        public static string AS6031_AmplitudeMeasurementCalibrationRate_T_3 {
            get {
                return ResourceManager.GetString("AS6031.AmplitudeMeasurementCalibrationRate.T_3", resourceCulture);
            }
        }
        
        public static string AS6031_AmplitudeMeasurementCalibrationRate_T_4 {
            get {
                return ResourceManager.GetString("AS6031.AmplitudeMeasurementCalibrationRate.T_4", resourceCulture);
            }
        }
        
        public static string AS6031_AmplitudeMeasurementCalibrationRate_T_5 {
            get {
                return ResourceManager.GetString("AS6031.AmplitudeMeasurementCalibrationRate.T_5", resourceCulture);
            }
        }
        
        public static string AS6031_AmplitudeMeasurementCalibrationRate_T_6 {
            get {
                return ResourceManager.GetString("AS6031.AmplitudeMeasurementCalibrationRate.T_6", resourceCulture);
            }
        }
        
        public static string AS6031_AmplitudeMeasurementCalibrationRate_T_7 {
            get {
                return ResourceManager.GetString("AS6031.AmplitudeMeasurementCalibrationRate.T_7", resourceCulture);
            }
        }
        
        public static string AS6031_AmplitudeMeasurementRate {
            get {
                return ResourceManager.GetString("AS6031.AmplitudeMeasurementRate", resourceCulture);
            }
        }
        
        public static string AS6031_AmplitudeMeasurementRate_Disabled {
            get {
                return ResourceManager.GetString("AS6031.AmplitudeMeasurementRate.Disabled", resourceCulture);
            }
        }
        
        public static string AS6031_AmplitudeMeasurementRate_T_1 {
            get {
                return ResourceManager.GetString("AS6031.AmplitudeMeasurementRate.T_1", resourceCulture);
            }
        }
        
        public static string AS6031_AmplitudeMeasurementRate_T_2 {
            get {
                return ResourceManager.GetString("AS6031.AmplitudeMeasurementRate.T_2", resourceCulture);
            }
        }
        
        public static string AS6031_AmplitudeMeasurementRate_T_3 {
            get {
                return ResourceManager.GetString("AS6031.AmplitudeMeasurementRate.T_3", resourceCulture);
            }
        }
        
        public static string AS6031_AmplitudeMeasurementRate_T_4 {
            get {
                return ResourceManager.GetString("AS6031.AmplitudeMeasurementRate.T_4", resourceCulture);
            }
        }
        
        public static string AS6031_AmplitudeMeasurementRate_T_5 {
            get {
                return ResourceManager.GetString("AS6031.AmplitudeMeasurementRate.T_5", resourceCulture);
            }
        }
        
        public static string AS6031_AmplitudeMeasurementRate_T_6 {
            get {
                return ResourceManager.GetString("AS6031.AmplitudeMeasurementRate.T_6", resourceCulture);
            }
        }
        
        public static string AS6031_AmplitudeMeasurementRate_T_7 {
            get {
                return ResourceManager.GetString("AS6031.AmplitudeMeasurementRate.T_7", resourceCulture);
            }
        }
        
        public static string AS6031_ClockPowerManagementFlags_BF_SEL {
            get {
                return ResourceManager.GetString("AS6031.ClockPowerManagementFlags.BF_SEL", resourceCulture);
            }
        }
        
        public static string AS6031_ClockPowerManagementFlags_BF_SEL_Off {
            get {
                return ResourceManager.GetString("AS6031.ClockPowerManagementFlags.BF_SEL.Off", resourceCulture);
            }
        }
        
        public static string AS6031_ClockPowerManagementFlags_BF_SEL_On {
            get {
                return ResourceManager.GetString("AS6031.ClockPowerManagementFlags.BF_SEL.On", resourceCulture);
            }
        }
        
        public static string AS6031_ClockPowerManagementFlags_HSC_DIV {
            get {
                return ResourceManager.GetString("AS6031.ClockPowerManagementFlags.HSC_DIV", resourceCulture);
            }
        }
        
        public static string AS6031_ClockPowerManagementFlags_HSC_DIV_MODE {
            get {
                return ResourceManager.GetString("AS6031.ClockPowerManagementFlags.HSC_DIV_MODE", resourceCulture);
            }
        }
        
        public static string AS6031_ClockPowerManagementFlags_HSC_DIV_MODE_Off {
            get {
                return ResourceManager.GetString("AS6031.ClockPowerManagementFlags.HSC_DIV_MODE.Off", resourceCulture);
            }
        }
        
        public static string AS6031_ClockPowerManagementFlags_HSC_DIV_MODE_On {
            get {
                return ResourceManager.GetString("AS6031.ClockPowerManagementFlags.HSC_DIV_MODE.On", resourceCulture);
            }
        }
        
        public static string AS6031_ClockPowerManagementFlags_HSC_DIV_Off {
            get {
                return ResourceManager.GetString("AS6031.ClockPowerManagementFlags.HSC_DIV.Off", resourceCulture);
            }
        }
        
        public static string AS6031_ClockPowerManagementFlags_HSC_DIV_On {
            get {
                return ResourceManager.GetString("AS6031.ClockPowerManagementFlags.HSC_DIV.On", resourceCulture);
            }
        }
        
        public static string AS6031_ClockPowerManagementFlags_HSC_MODE_CPU {
            get {
                return ResourceManager.GetString("AS6031.ClockPowerManagementFlags.HSC_MODE_CPU", resourceCulture);
            }
        }
        
        public static string AS6031_ClockPowerManagementFlags_HSC_MODE_CPU_Off {
            get {
                return ResourceManager.GetString("AS6031.ClockPowerManagementFlags.HSC_MODE_CPU.Off", resourceCulture);
            }
        }
        
        public static string AS6031_ClockPowerManagementFlags_HSC_MODE_CPU_On {
            get {
                return ResourceManager.GetString("AS6031.ClockPowerManagementFlags.HSC_MODE_CPU.On", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_AM_PD_END {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.AM_PD_END", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_CR_CPM_C5_7_5 {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.CR_CPM_C5_7_5", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_CR_IEH_C4_26_24 {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.CR_IEH_C4_26_24", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_CR_TRIM1 {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.CR_TRIM1", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_CR_TRIM2 {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.CR_TRIM2", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_CR_TRIM3 {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.CR_TRIM3", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_CR_USM_AM_CB_19_19 {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.CR_USM_AM_CB_19_19", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_CR_USM_AM_CB_20_20 {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.CR_USM_AM_CB_20_20", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_CR_USM_AM_CB_22_22 {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.CR_USM_AM_CB_22_22", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_CR_USM_OPT {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.CR_USM_OPT", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_CR_USM_PRC_C8_29_23 {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.CR_USM_PRC_C8_29_23", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_CR_USM_TOF_CA_0_0 {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.CR_USM_TOF_CA_0_0", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_FBG_BURST_POST {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.FBG_BURST_POST", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_FBG_BURST_PRE {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.FBG_BURST_PRE", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_FBG_CLK_DIV {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.FBG_CLK_DIV", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_FBG_PHASE_INS {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.FBG_PHASE_INS", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_I2C_ADR {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.I2C_ADR", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_LBD_TH {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.LBD_TH", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_MR_CT {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.MR_CT", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_TI_PGA_CON_MODE {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.TI_PGA_CON_MODE", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_TM_RATE {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.TM_RATE", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_TOF_HIT_END {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.TOF_HIT_END", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_TOF_HIT_IGN {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.TOF_HIT_IGN", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_TOF_HIT_START {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.TOF_HIT_START", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_TOF_HIT_SUM_NO {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.TOF_HIT_SUM_NO", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_TOF_RATE_INIT {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.TOF_RATE_INIT", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_TS_CHP_MODE {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.TS_CHP_MODE", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_TS_CHP_WT {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.TS_CHP_WT", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_USM_NOISE_MASK_WIN {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.USM_NOISE_MASK_WIN", resourceCulture);
            }
        }
        
        public static string AS6031_ConfigurationRegister_ZCD_FHL_INIT {
            get {
                return ResourceManager.GetString("AS6031.ConfigurationRegister.ZCD_FHL_INIT", resourceCulture);
            }
        }
        
        public static string AS6031_ErrorFlags_EF_AM_TMO {
            get {
                return ResourceManager.GetString("AS6031.ErrorFlags.EF_AM_TMO", resourceCulture);
            }
        }
        
        public static string AS6031_ErrorFlags_EF_CHP_ERR {
            get {
                return ResourceManager.GetString("AS6031.ErrorFlags.EF_CHP_ERR", resourceCulture);
            }
        }
        
        public static string AS6031_ErrorFlags_EF_CPU_ERR {
            get {
                return ResourceManager.GetString("AS6031.ErrorFlags.EF_CPU_ERR", resourceCulture);
            }
        }
        
        public static string AS6031_ErrorFlags_EF_I2C_ACK_ERR {
            get {
                return ResourceManager.GetString("AS6031.ErrorFlags.EF_I2C_ACK_ERR", resourceCulture);
            }
        }
        
        public static string AS6031_ErrorFlags_EF_LBD_ERR {
            get {
                return ResourceManager.GetString("AS6031.ErrorFlags.EF_LBD_ERR", resourceCulture);
            }
        }
        
        public static string AS6031_ErrorFlags_EF_NVM_FWA_ERR {
            get {
                return ResourceManager.GetString("AS6031.ErrorFlags.EF_NVM_FWA_ERR", resourceCulture);
            }
        }
        
        public static string AS6031_ErrorFlags_EF_NVM_FWCU_ERR {
            get {
                return ResourceManager.GetString("AS6031.ErrorFlags.EF_NVM_FWCU_ERR", resourceCulture);
            }
        }
        
        public static string AS6031_ErrorFlags_EF_NVM_FWDU_ERR {
            get {
                return ResourceManager.GetString("AS6031.ErrorFlags.EF_NVM_FWDU_ERR", resourceCulture);
            }
        }
        
        public static string AS6031_ErrorFlags_EF_TDC_TMO {
            get {
                return ResourceManager.GetString("AS6031.ErrorFlags.EF_TDC_TMO", resourceCulture);
            }
        }
        
        public static string AS6031_ErrorFlags_EF_TM_OC_ERR {
            get {
                return ResourceManager.GetString("AS6031.ErrorFlags.EF_TM_OC_ERR", resourceCulture);
            }
        }
        
        public static string AS6031_ErrorFlags_EF_TM_SC_ERR {
            get {
                return ResourceManager.GetString("AS6031.ErrorFlags.EF_TM_SC_ERR", resourceCulture);
            }
        }
        
        public static string AS6031_ErrorFlags_EF_TM_SQC_TMO {
            get {
                return ResourceManager.GetString("AS6031.ErrorFlags.EF_TM_SQC_TMO", resourceCulture);
            }
        }
        
        public static string AS6031_ErrorFlags_EF_TOF_TMO {
            get {
                return ResourceManager.GetString("AS6031.ErrorFlags.EF_TOF_TMO", resourceCulture);
            }
        }
        
        public static string AS6031_ErrorFlags_EF_TSQ_TMO {
            get {
                return ResourceManager.GetString("AS6031.ErrorFlags.EF_TSQ_TMO", resourceCulture);
            }
        }
        
        public static string AS6031_ErrorFlags_EF_USM_SQC_TMO {
            get {
                return ResourceManager.GetString("AS6031.ErrorFlags.EF_USM_SQC_TMO", resourceCulture);
            }
        }
        
        public static string AS6031_ErrorFlags_EF_ZCC_ERR {
            get {
                return ResourceManager.GetString("AS6031.ErrorFlags.EF_ZCC_ERR", resourceCulture);
            }
        }
        
        public static string AS6031_FireBurstFrequency {
            get {
                return ResourceManager.GetString("AS6031.FireBurstFrequency", resourceCulture);
            }
        }
        
        public static string AS6031_Firmware_DataUser_FHL_UD_INIT {
            get {
                return ResourceManager.GetString("AS6031.Firmware.DataUser.FHL_UD_INIT", resourceCulture);
            }
        }
        
        public static string AS6031_Firmware_DataUser_TOF_RATE_INIT {
            get {
                return ResourceManager.GetString("AS6031.Firmware.DataUser.TOF_RATE_INIT", resourceCulture);
            }
        }
        
        public static string AS6031_InterfacesControl_I2CMode {
            get {
                return ResourceManager.GetString("AS6031.InterfacesControl_I2CMode", resourceCulture);
            }
        }
        
        public static string AS6031_InterfacesControl_I2CMode_Disabled {
            get {
                return ResourceManager.GetString("AS6031.InterfacesControl_I2CMode.Disabled", resourceCulture);
            }
        }
        
        public static string AS6031_InterfacesControl_I2CMode_EnabledOnGPIO_01 {
            get {
                return ResourceManager.GetString("AS6031.InterfacesControl_I2CMode.EnabledOnGPIO_01", resourceCulture);
            }
        }
        
        public static string AS6031_InterfacesControl_I2CMode_EnabledOnGPIO_23 {
            get {
                return ResourceManager.GetString("AS6031.InterfacesControl_I2CMode.EnabledOnGPIO_23", resourceCulture);
            }
        }
        
        public static string AS6031_InterfaceSelectionUFM02 {
            get {
                return ResourceManager.GetString("AS6031.InterfaceSelectionUFM02", resourceCulture);
            }
        }
        
        public static string AS6031_InterfaceSelectionUFM02_Pulse_Interface {
            get {
                return ResourceManager.GetString("AS6031.InterfaceSelectionUFM02.Pulse_Interface", resourceCulture);
            }
        }
        
        public static string AS6031_InterfaceSelectionUFM02_SPI_Interface {
            get {
                return ResourceManager.GetString("AS6031.InterfaceSelectionUFM02.SPI_Interface", resourceCulture);
            }
        }
        
        public static string AS6031_InterruptErrorhandlingFlags_CPU_REQ_EN_GPH {
            get {
                return ResourceManager.GetString("AS6031.InterruptErrorhandlingFlags.CPU_REQ_EN_GPH", resourceCulture);
            }
        }
        
        public static string AS6031_InterruptErrorhandlingFlags_EF_EN_AM_TMO {
            get {
                return ResourceManager.GetString("AS6031.InterruptErrorhandlingFlags.EF_EN_AM_TMO", resourceCulture);
            }
        }
        
        public static string AS6031_InterruptErrorhandlingFlags_EF_EN_CHP_ERR {
            get {
                return ResourceManager.GetString("AS6031.InterruptErrorhandlingFlags.EF_EN_CHP_ERR", resourceCulture);
            }
        }
        
        public static string AS6031_InterruptErrorhandlingFlags_EF_EN_CPU_ERR {
            get {
                return ResourceManager.GetString("AS6031.InterruptErrorhandlingFlags.EF_EN_CPU_ERR", resourceCulture);
            }
        }
        
        public static string AS6031_InterruptErrorhandlingFlags_EF_EN_I2C_ACK_ERR {
            get {
                return ResourceManager.GetString("AS6031.InterruptErrorhandlingFlags.EF_EN_I2C_ACK_ERR", resourceCulture);
            }
        }
        
        public static string AS6031_InterruptErrorhandlingFlags_EF_EN_LBD_ERR {
            get {
                return ResourceManager.GetString("AS6031.InterruptErrorhandlingFlags.EF_EN_LBD_ERR", resourceCulture);
            }
        }
        
        public static string AS6031_InterruptErrorhandlingFlags_EF_EN_NVM_FWA_ERR {
            get {
                return ResourceManager.GetString("AS6031.InterruptErrorhandlingFlags.EF_EN_NVM_FWA_ERR", resourceCulture);
            }
        }
        
        public static string AS6031_InterruptErrorhandlingFlags_EF_EN_NVM_FWCU_ERR {
            get {
                return ResourceManager.GetString("AS6031.InterruptErrorhandlingFlags.EF_EN_NVM_FWCU_ERR", resourceCulture);
            }
        }
        
        public static string AS6031_InterruptErrorhandlingFlags_EF_EN_NVM_FWDU_ERR {
            get {
                return ResourceManager.GetString("AS6031.InterruptErrorhandlingFlags.EF_EN_NVM_FWDU_ERR", resourceCulture);
            }
        }
        
        public static string AS6031_InterruptErrorhandlingFlags_EF_EN_TDC_TMO {
            get {
                return ResourceManager.GetString("AS6031.InterruptErrorhandlingFlags.EF_EN_TDC_TMO", resourceCulture);
            }
        }
        
        public static string AS6031_InterruptErrorhandlingFlags_EF_EN_TM_OC {
            get {
                return ResourceManager.GetString("AS6031.InterruptErrorhandlingFlags.EF_EN_TM_OC", resourceCulture);
            }
        }
        
        public static string AS6031_InterruptErrorhandlingFlags_EF_EN_TM_SC {
            get {
                return ResourceManager.GetString("AS6031.InterruptErrorhandlingFlags.EF_EN_TM_SC", resourceCulture);
            }
        }
        
        public static string AS6031_InterruptErrorhandlingFlags_EF_EN_TM_SQC_TMO {
            get {
                return ResourceManager.GetString("AS6031.InterruptErrorhandlingFlags.EF_EN_TM_SQC_TMO", resourceCulture);
            }
        }
        
        public static string AS6031_InterruptErrorhandlingFlags_EF_EN_TOF_TMO {
            get {
                return ResourceManager.GetString("AS6031.InterruptErrorhandlingFlags.EF_EN_TOF_TMO", resourceCulture);
            }
        }
        
        public static string AS6031_InterruptErrorhandlingFlags_EF_EN_TSQ_TMO {
            get {
                return ResourceManager.GetString("AS6031.InterruptErrorhandlingFlags.EF_EN_TSQ_TMO", resourceCulture);
            }
        }
        
        public static string AS6031_InterruptErrorhandlingFlags_EF_EN_USM_SQC_TMO {
            get {
                return ResourceManager.GetString("AS6031.InterruptErrorhandlingFlags.EF_EN_USM_SQC_TMO", resourceCulture);
            }
        }
        
        public static string AS6031_InterruptErrorhandlingFlags_EF_EN_ZCC_ERR {
            get {
                return ResourceManager.GetString("AS6031.InterruptErrorhandlingFlags.EF_EN_ZCC_ERR", resourceCulture);
            }
        }
        
        public static string AS6031_InterruptErrorhandlingFlags_IRQ_EN_BLD_FNS {
            get {
                return ResourceManager.GetString("AS6031.InterruptErrorhandlingFlags.IRQ_EN_BLD_FNS", resourceCulture);
            }
        }
        
        public static string AS6031_InterruptErrorhandlingFlags_IRQ_EN_CHKSUM_FNS {
            get {
                return ResourceManager.GetString("AS6031.InterruptErrorhandlingFlags.IRQ_EN_CHKSUM_FNS", resourceCulture);
            }
        }
        
        public static string AS6031_InterruptErrorhandlingFlags_IRQ_EN_ERR_FLAG {
            get {
                return ResourceManager.GetString("AS6031.InterruptErrorhandlingFlags.IRQ_EN_ERR_FLAG", resourceCulture);
            }
        }
        
        public static string AS6031_InterruptErrorhandlingFlags_IRQ_EN_FW_S {
            get {
                return ResourceManager.GetString("AS6031.InterruptErrorhandlingFlags.IRQ_EN_FW_S", resourceCulture);
            }
        }
        
        public static string AS6031_InterruptErrorhandlingFlags_IRQ_EN_TRANS_FNS {
            get {
                return ResourceManager.GetString("AS6031.InterruptErrorhandlingFlags.IRQ_EN_TRANS_FNS", resourceCulture);
            }
        }
        
        public static string AS6031_InterruptErrorhandlingFlags_IRQ_EN_TSQ_FNS {
            get {
                return ResourceManager.GetString("AS6031.InterruptErrorhandlingFlags.IRQ_EN_TSQ_FNS", resourceCulture);
            }
        }
        
        public static string AS6031_InterruptErrorhandlingFlags_IRQ_EN_TSQ_TO {
            get {
                return ResourceManager.GetString("AS6031.InterruptErrorhandlingFlags.IRQ_EN_TSQ_TO", resourceCulture);
            }
        }
        
        public static string AS6031_MeasureRateGeneratorTaskSequencerFlags_TS_CST_MODE {
            get {
                return ResourceManager.GetString("AS6031.MeasureRateGeneratorTaskSequencerFlags.TS_CST_MODE", resourceCulture);
            }
        }
        
        public static string AS6031_MeasureRateGeneratorTaskSequencerFlags_TS_CST_MODE_Off {
            get {
                return ResourceManager.GetString("AS6031.MeasureRateGeneratorTaskSequencerFlags.TS_CST_MODE.Off", resourceCulture);
            }
        }
        
        public static string AS6031_MeasureRateGeneratorTaskSequencerFlags_TS_CST_MODE_On {
            get {
                return ResourceManager.GetString("AS6031.MeasureRateGeneratorTaskSequencerFlags.TS_CST_MODE.On", resourceCulture);
            }
        }
        
        public static string AS6031_MeasureRateGeneratorTaskSequencerFlags_TS_MCM {
            get {
                return ResourceManager.GetString("AS6031.MeasureRateGeneratorTaskSequencerFlags.TS_MCM", resourceCulture);
            }
        }
        
        public static string AS6031_MeasureRateGeneratorTaskSequencerFlags_TS_MCM_Off {
            get {
                return ResourceManager.GetString("AS6031.MeasureRateGeneratorTaskSequencerFlags.TS_MCM.Off", resourceCulture);
            }
        }
        
        public static string AS6031_MeasureRateGeneratorTaskSequencerFlags_TS_MCM_On {
            get {
                return ResourceManager.GetString("AS6031.MeasureRateGeneratorTaskSequencerFlags.TS_MCM.On", resourceCulture);
            }
        }
        
        public static string AS6031_MeasureRateGeneratorTaskSequencerFlags_TS_PP_F_EN {
            get {
                return ResourceManager.GetString("AS6031.MeasureRateGeneratorTaskSequencerFlags.TS_PP_F_EN", resourceCulture);
            }
        }
        
        public static string AS6031_MeasureRateGeneratorTaskSequencerFlags_TS_PP_MODE {
            get {
                return ResourceManager.GetString("AS6031.MeasureRateGeneratorTaskSequencerFlags.TS_PP_MODE", resourceCulture);
            }
        }
        
        public static string AS6031_MeasureRateGeneratorTaskSequencerFlags_TS_PP_MODE_Off {
            get {
                return ResourceManager.GetString("AS6031.MeasureRateGeneratorTaskSequencerFlags.TS_PP_MODE.Off", resourceCulture);
            }
        }
        
        public static string AS6031_MeasureRateGeneratorTaskSequencerFlags_TS_PP_MODE_On {
            get {
                return ResourceManager.GetString("AS6031.MeasureRateGeneratorTaskSequencerFlags.TS_PP_MODE.On", resourceCulture);
            }
        }
        
        public static string AS6031_MeasureRateGeneratorTaskSequencerFlags_TS_PP_T_EN {
            get {
                return ResourceManager.GetString("AS6031.MeasureRateGeneratorTaskSequencerFlags.TS_PP_T_EN", resourceCulture);
            }
        }
        
        public static string AS6031_N_AVRG {
            get {
                return ResourceManager.GetString("AS6031.N_AVRG", resourceCulture);
            }
        }
        
        public static string AS6031_N_DEV {
            get {
                return ResourceManager.GetString("AS6031.N_DEV", resourceCulture);
            }
        }
        
        public static string AS6031_PGAGain {
            get {
                return ResourceManager.GetString("AS6031.PGAGain", resourceCulture);
            }
        }
        
        public static string AS6031_SpecialHandlingRegister_SHR_TOF_RATE {
            get {
                return ResourceManager.GetString("AS6031.SpecialHandlingRegister.SHR_TOF_RATE", resourceCulture);
            }
        }
        
        public static string AS6031_SpecialHandlingRegister_SHR_USM_RLS_DLY_D {
            get {
                return ResourceManager.GetString("AS6031.SpecialHandlingRegister.SHR_USM_RLS_DLY_D", resourceCulture);
            }
        }
        
        public static string AS6031_SpecialHandlingRegister_SHR_USM_RLS_DLY_U {
            get {
                return ResourceManager.GetString("AS6031.SpecialHandlingRegister.SHR_USM_RLS_DLY_U", resourceCulture);
            }
        }
        
        public static string AS6031_SpecialHandlingRegister_SHR_ZCD_FHL_D {
            get {
                return ResourceManager.GetString("AS6031.SpecialHandlingRegister.SHR_ZCD_FHL_D", resourceCulture);
            }
        }
        
        public static string AS6031_SpecialHandlingRegister_SHR_ZCD_FHL_U {
            get {
                return ResourceManager.GetString("AS6031.SpecialHandlingRegister.SHR_ZCD_FHL_U", resourceCulture);
            }
        }
        
        public static string AS6031_SystemStatus_COM_FAIL {
            get {
                return ResourceManager.GetString("AS6031.SystemStatus.COM_FAIL", resourceCulture);
            }
        }
        
        public static string AS6031_SystemStatus_MCT_STATE {
            get {
                return ResourceManager.GetString("AS6031.SystemStatus.MCT_STATE", resourceCulture);
            }
        }
        
        public static string AS6031_SystemStatus_MT_REQ_CTR_H {
            get {
                return ResourceManager.GetString("AS6031.SystemStatus.MT_REQ_CTR_H", resourceCulture);
            }
        }
        
        public static string AS6031_SystemStatus_MT_REQ_CTR_L {
            get {
                return ResourceManager.GetString("AS6031.SystemStatus.MT_REQ_CTR_L", resourceCulture);
            }
        }
        
        public static string AS6031_SystemStatus_RAA_BUSY {
            get {
                return ResourceManager.GetString("AS6031.SystemStatus.RAA_BUSY", resourceCulture);
            }
        }
        
        public static string CommonMonitoringErrorFlagsReloadButtonTooltip {
            get {
                return ResourceManager.GetString("CommonMonitoringErrorFlagsReloadButtonTooltip", resourceCulture);
            }
        }
        
        public static string CommunicationComponentSubHeadline {
            get {
                return ResourceManager.GetString("CommunicationComponentSubHeadline", resourceCulture);
            }
        }
        
        public static string DashboardChipStatusChipType {
            get {
                return ResourceManager.GetString("DashboardChipStatusChipType", resourceCulture);
            }
        }
        
        public static string DashboardChipStatusVcc {
            get {
                return ResourceManager.GetString("DashboardChipStatusVcc", resourceCulture);
            }
        }
        
        public static string DashboardClearRecentsButton {
            get {
                return ResourceManager.GetString("DashboardClearRecentsButton", resourceCulture);
            }
        }
        
        public static string DashboardConfigsHeadline {
            get {
                return ResourceManager.GetString("DashboardConfigsHeadline", resourceCulture);
            }
        }
        
        public static string DashboardConfigsPresetsSubheadline {
            get {
                return ResourceManager.GetString("DashboardConfigsPresetsSubheadline", resourceCulture);
            }
        }
        
        public static string DashboardConfigsRecentSubheadline {
            get {
                return ResourceManager.GetString("DashboardConfigsRecentSubheadline", resourceCulture);
            }
        }
        
        public static string DashboardFlow {
            get {
                return ResourceManager.GetString("DashboardFlow", resourceCulture);
            }
        }
        
        public static string DashboardInterfaceDeviceStatus {
            get {
                return ResourceManager.GetString("DashboardInterfaceDeviceStatus", resourceCulture);
            }
        }
        
        public static string DashboardInterfaceDeviceStatusDeviceType {
            get {
                return ResourceManager.GetString("DashboardInterfaceDeviceStatusDeviceType", resourceCulture);
            }
        }
        
        public static string DashboardInterfaceDeviceStatusNoPicoProgFw {
            get {
                return ResourceManager.GetString("DashboardInterfaceDeviceStatusNoPicoProgFw", resourceCulture);
            }
        }
        
        public static string DashboardInterfaceDeviceStatusPicoProgFwFailed {
            get {
                return ResourceManager.GetString("DashboardInterfaceDeviceStatusPicoProgFwFailed", resourceCulture);
            }
        }
        
        public static string DashboardInterfaceHeadline {
            get {
                return ResourceManager.GetString("DashboardInterfaceHeadline", resourceCulture);
            }
        }
        
        public static string DashboardLoadConfigBrowseButton {
            get {
                return ResourceManager.GetString("DashboardLoadConfigBrowseButton", resourceCulture);
            }
        }
        
        public static string DashboardLoadConfigButton {
            get {
                return ResourceManager.GetString("DashboardLoadConfigButton", resourceCulture);
            }
        }
        
        public static string DashboardSerialNumberReloadButton {
            get {
                return ResourceManager.GetString("DashboardSerialNumberReloadButton", resourceCulture);
            }
        }
        
        public static string DashboardStoreDataAmplitude {
            get {
                return ResourceManager.GetString("DashboardStoreDataAmplitude", resourceCulture);
            }
        }
        
        public static string DashboardStoreDataChangeFileButton {
            get {
                return ResourceManager.GetString("DashboardStoreDataChangeFileButton", resourceCulture);
            }
        }
        
        public static string DashboardStoreDataCurrentFileSubHeadline {
            get {
                return ResourceManager.GetString("DashboardStoreDataCurrentFileSubHeadline", resourceCulture);
            }
        }
        
        public static string DashboardStoreDataEnable {
            get {
                return ResourceManager.GetString("DashboardStoreDataEnable", resourceCulture);
            }
        }
        
        public static string DashboardStoreDataOpenFolderButton {
            get {
                return ResourceManager.GetString("DashboardStoreDataOpenFolderButton", resourceCulture);
            }
        }
        
        public static string DashboardStoreDataPulseWidth {
            get {
                return ResourceManager.GetString("DashboardStoreDataPulseWidth", resourceCulture);
            }
        }
        
        public static string DashboardStoreDataSetDefaultFileButton {
            get {
                return ResourceManager.GetString("DashboardStoreDataSetDefaultFileButton", resourceCulture);
            }
        }
        
        public static string DashboardTemperature {
            get {
                return ResourceManager.GetString("DashboardTemperature", resourceCulture);
            }
        }
        
        public static string DashboardVolume {
            get {
                return ResourceManager.GetString("DashboardVolume", resourceCulture);
            }
        }
        
        public static string DialogConfigInvalidDivMode {
            get {
                return ResourceManager.GetString("DialogConfigInvalidDivMode", resourceCulture);
            }
        }
        
        public static string DialogFirmwareInvalidDivMode {
            get {
                return ResourceManager.GetString("DialogFirmwareInvalidDivMode", resourceCulture);
            }
        }
        
        public static string DialogLoadConfigFilter {
            get {
                return ResourceManager.GetString("DialogLoadConfigFilter", resourceCulture);
            }
        }
        
        public static string DialogLoadConfigTitle {
            get {
                return ResourceManager.GetString("DialogLoadConfigTitle", resourceCulture);
            }
        }
        
        public static string DialogLoadSessionChipTypeMismatchMessage {
            get {
                return ResourceManager.GetString("DialogLoadSessionChipTypeMismatchMessage", resourceCulture);
            }
        }
        
        public static string DialogLoadSessionChipTypeMismatchTitle {
            get {
                return ResourceManager.GetString("DialogLoadSessionChipTypeMismatchTitle", resourceCulture);
            }
        }
        
        public static string DialogOpenCompileFirmwareFilter {
            get {
                return ResourceManager.GetString("DialogOpenCompileFirmwareFilter", resourceCulture);
            }
        }
        
        public static string DialogOpenCompileFirmwareTitle {
            get {
                return ResourceManager.GetString("DialogOpenCompileFirmwareTitle", resourceCulture);
            }
        }
        
        public static string DialogOpenCpuValuesFileFilter {
            get {
                return ResourceManager.GetString("DialogOpenCpuValuesFileFilter", resourceCulture);
            }
        }
        
        public static string DialogOpenCpuValuesFileTitle {
            get {
                return ResourceManager.GetString("DialogOpenCpuValuesFileTitle", resourceCulture);
            }
        }
        
        public static string DialogOpenFirmwareUserCodeFilter {
            get {
                return ResourceManager.GetString("DialogOpenFirmwareUserCodeFilter", resourceCulture);
            }
        }
        
        public static string DialogOpenFirmwareUserCodeTitle {
            get {
                return ResourceManager.GetString("DialogOpenFirmwareUserCodeTitle", resourceCulture);
            }
        }
        
        public static string DialogOpenFirmwareUserDataFilter {
            get {
                return ResourceManager.GetString("DialogOpenFirmwareUserDataFilter", resourceCulture);
            }
        }
        
        public static string DialogOpenFirmwareUserDataTitle {
            get {
                return ResourceManager.GetString("DialogOpenFirmwareUserDataTitle", resourceCulture);
            }
        }
        
        public static string DialogOpenPicoProgFirmwareFilter {
            get {
                return ResourceManager.GetString("DialogOpenPicoProgFirmwareFilter", resourceCulture);
            }
        }
        
        public static string DialogOpenPicoProgFirmwareTitle {
            get {
                return ResourceManager.GetString("DialogOpenPicoProgFirmwareTitle", resourceCulture);
            }
        }
        
        public static string DialogSaveConfigHexFilter {
            get {
                return ResourceManager.GetString("DialogSaveConfigHexFilter", resourceCulture);
            }
        }
        
        public static string DialogSetupMeasurement {
            get {
                return ResourceManager.GetString("DialogSetupMeasurement", resourceCulture);
            }
        }
        
        public static string DialogStoreDataChangeFileFilter {
            get {
                return ResourceManager.GetString("DialogStoreDataChangeFileFilter", resourceCulture);
            }
        }
        
        public static string DialogStoreDataChangeFileTitle {
            get {
                return ResourceManager.GetString("DialogStoreDataChangeFileTitle", resourceCulture);
            }
        }
        
        public static string enableNegativeNumberDisplay {
            get {
                return ResourceManager.GetString("enableNegativeNumberDisplay", resourceCulture);
            }
        }
        
        public static string ErrorDeviceBusyMessage {
            get {
                return ResourceManager.GetString("ErrorDeviceBusyMessage", resourceCulture);
            }
        }
        
        public static string ErrorDeviceBusyTitle {
            get {
                return ResourceManager.GetString("ErrorDeviceBusyTitle", resourceCulture);
            }
        }
        
        public static string ErrorFileNotFoundMessage {
            get {
                return ResourceManager.GetString("ErrorFileNotFoundMessage", resourceCulture);
            }
        }
        
        public static string ErrorFileNotFoundTitle {
            get {
                return ResourceManager.GetString("ErrorFileNotFoundTitle", resourceCulture);
            }
        }
        
        public static string ErrorIoInterfaceMessage {
            get {
                return ResourceManager.GetString("ErrorIoInterfaceMessage", resourceCulture);
            }
        }
        
        public static string ErrorIoInterfaceTitle {
            get {
                return ResourceManager.GetString("ErrorIoInterfaceTitle", resourceCulture);
            }
        }
        
        public static string ErrorPicoProgDriverInstallationFailedMessage {
            get {
                return ResourceManager.GetString("ErrorPicoProgDriverInstallationFailedMessage", resourceCulture);
            }
        }
        
        public static string ErrorPicoProgDriverInstallationFailedTitle {
            get {
                return ResourceManager.GetString("ErrorPicoProgDriverInstallationFailedTitle", resourceCulture);
            }
        }
        
        public static string ErrorPicoProgFirmwareDownloadFailedMessage {
            get {
                return ResourceManager.GetString("ErrorPicoProgFirmwareDownloadFailedMessage", resourceCulture);
            }
        }
        
        public static string ErrorPicoProgFirmwareDownloadFailedTitle {
            get {
                return ResourceManager.GetString("ErrorPicoProgFirmwareDownloadFailedTitle", resourceCulture);
            }
        }
        
        public static string ErrorSessionLoadMessage {
            get {
                return ResourceManager.GetString("ErrorSessionLoadMessage", resourceCulture);
            }
        }
        
        public static string ErrorSessionLoadTitle {
            get {
                return ResourceManager.GetString("ErrorSessionLoadTitle", resourceCulture);
            }
        }
        
        public static string ErrorSessionSaveMessage {
            get {
                return ResourceManager.GetString("ErrorSessionSaveMessage", resourceCulture);
            }
        }
        
        public static string ErrorSessionSaveTitle {
            get {
                return ResourceManager.GetString("ErrorSessionSaveTitle", resourceCulture);
            }
        }
        
        public static string EulaWindowAcceptButton {
            get {
                return ResourceManager.GetString("EulaWindowAcceptButton", resourceCulture);
            }
        }
        
        public static string EulaWindowExitButton {
            get {
                return ResourceManager.GetString("EulaWindowExitButton", resourceCulture);
            }
        }
        
        public static string EulaWindowSubheadline {
            get {
                return ResourceManager.GetString("EulaWindowSubheadline", resourceCulture);
            }
        }
        
        public static string GraphsWindowClearHistoryButton {
            get {
                return ResourceManager.GetString("GraphsWindowClearHistoryButton", resourceCulture);
            }
        }
        
        public static string HelpPanelHeadline {
            get {
                return ResourceManager.GetString("HelpPanelHeadline", resourceCulture);
            }
        }
        
        public static string HelpPanelHsClock {
            get {
                return ResourceManager.GetString("HelpPanelHsClock", resourceCulture);
            }
        }
        
        public static string LowValuesCalculation {
            get {
                return ResourceManager.GetString("LowValuesCalculation", resourceCulture);
            }
        }
        
        public static string Models_NumericInputFormat_Decimal {
            get {
                return ResourceManager.GetString("Models.NumericInputFormat.Decimal", resourceCulture);
            }
        }
        
        public static string Models_NumericInputFormat_Hexadecimal {
            get {
                return ResourceManager.GetString("Models.NumericInputFormat.Hexadecimal", resourceCulture);
            }
        }
        
        public static string NavigationAbout {
            get {
                return ResourceManager.GetString("NavigationAbout", resourceCulture);
            }
        }
        
        public static string NavigationClearFlagButton {
            get {
                return ResourceManager.GetString("NavigationClearFlagButton", resourceCulture);
            }
        }
        
        public static string NavigationCommunicationComponentProductNumber {
            get {
                return ResourceManager.GetString("NavigationCommunicationComponentProductNumber", resourceCulture);
            }
        }
        
        public static string NavigationCommunicationComponentSerialNumber {
            get {
                return ResourceManager.GetString("NavigationCommunicationComponentSerialNumber", resourceCulture);
            }
        }
        
        public static string NavigationCopyright {
            get {
                return ResourceManager.GetString("NavigationCopyright", resourceCulture);
            }
        }
        
        public static string NavigationCpuValues {
            get {
                return ResourceManager.GetString("NavigationCpuValues", resourceCulture);
            }
        }
        
        public static string NavigationDashboard {
            get {
                return ResourceManager.GetString("NavigationDashboard", resourceCulture);
            }
        }
        
        public static string NavigationEFBubblesDetected {
            get {
                return ResourceManager.GetString("NavigationEFBubblesDetected", resourceCulture);
            }
        }
        
        public static string NavigationEFMeasurementNotOk {
            get {
                return ResourceManager.GetString("NavigationEFMeasurementNotOk", resourceCulture);
            }
        }
        
        public static string NavigationEFNoWaterEmptyTube {
            get {
                return ResourceManager.GetString("NavigationEFNoWaterEmptyTube", resourceCulture);
            }
        }
        
        public static string NavigationErrorFlag {
            get {
                return ResourceManager.GetString("NavigationErrorFlag", resourceCulture);
            }
        }
        
        public static string NavigationGroupUltrasonicMeasurement {
            get {
                return ResourceManager.GetString("NavigationGroupUltrasonicMeasurement", resourceCulture);
            }
        }
        
        public static string NavigationQuickInfoAmplitude {
            get {
                return ResourceManager.GetString("NavigationQuickInfoAmplitude", resourceCulture);
            }
        }
        
        public static string NavigationQuickInfoChipStatus {
            get {
                return ResourceManager.GetString("NavigationQuickInfoChipStatus", resourceCulture);
            }
        }
        
        public static string NavigationQuickInfoChipStatusFailed {
            get {
                return ResourceManager.GetString("NavigationQuickInfoChipStatusFailed", resourceCulture);
            }
        }
        
        public static string NavigationQuickInfoChipStatusMctOff {
            get {
                return ResourceManager.GetString("NavigationQuickInfoChipStatusMctOff", resourceCulture);
            }
        }
        
        public static string NavigationQuickInfoChipStatusMctOn {
            get {
                return ResourceManager.GetString("NavigationQuickInfoChipStatusMctOn", resourceCulture);
            }
        }
        
        public static string NavigationQuickInfoDiffTof {
            get {
                return ResourceManager.GetString("NavigationQuickInfoDiffTof", resourceCulture);
            }
        }
        
        public static string NavigationQuickInfoPulseWidthRatio {
            get {
                return ResourceManager.GetString("NavigationQuickInfoPulseWidthRatio", resourceCulture);
            }
        }
        
        public static string NavigationQuickInfoTofSum {
            get {
                return ResourceManager.GetString("NavigationQuickInfoTofSum", resourceCulture);
            }
        }
        
        public static string NavigationStartMeasurement {
            get {
                return ResourceManager.GetString("NavigationStartMeasurement", resourceCulture);
            }
        }
        
        public static string NavigationStopMeasurement {
            get {
                return ResourceManager.GetString("NavigationStopMeasurement", resourceCulture);
            }
        }
        
        public static string NavigationSystemReset {
            get {
                return ResourceManager.GetString("NavigationSystemReset", resourceCulture);
            }
        }
        
        public static string NavigationUltrasonicResults {
            get {
                return ResourceManager.GetString("NavigationUltrasonicResults", resourceCulture);
            }
        }
        
        public static string PopupAmplitudeTitle {
            get {
                return ResourceManager.GetString("PopupAmplitudeTitle", resourceCulture);
            }
        }
        
        public static string TelneViaUsbException_ErrorCode_COMMUNICATION_FALIED {
            get {
                return ResourceManager.GetString("TelneViaUsbException.ErrorCode.COMMUNICATION_FALIED", resourceCulture);
            }
        }
        
        public static string TelneViaUsbException_ErrorCode_COMMUNICATION_FALIED_DEVICE_DISCONNECTED {
            get {
                return ResourceManager.GetString("TelneViaUsbException.ErrorCode.COMMUNICATION_FALIED_DEVICE_DISCONNECTED", resourceCulture);
            }
        }
        
        public static string TelneViaUsbException_ErrorCode_COMMUNICATION_FALIED_DEVICE_NOT_OPEN {
            get {
                return ResourceManager.GetString("TelneViaUsbException.ErrorCode.COMMUNICATION_FALIED_DEVICE_NOT_OPEN", resourceCulture);
            }
        }
        
        public static string TelneViaUsbException_ErrorCode_COMMUNICATION_FALIED_FIRMWARE_TRANSACTION_FAILED {
            get {
                return ResourceManager.GetString("TelneViaUsbException.ErrorCode.COMMUNICATION_FALIED_FIRMWARE_TRANSACTION_FAILED", resourceCulture);
            }
        }
        
        public static string TelneViaUsbException_ErrorCode_COMPILE_FIRMWARE_FAILED {
            get {
                return ResourceManager.GetString("TelneViaUsbException.ErrorCode.COMPILE_FIRMWARE_FAILED", resourceCulture);
            }
        }
        
        public static string TelneViaUsbException_ErrorCode_INVALID_CONFIGURATION_FILE {
            get {
                return ResourceManager.GetString("TelneViaUsbException.ErrorCode.INVALID_CONFIGURATION_FILE", resourceCulture);
            }
        }
        
        public static string TelneViaUsbException_ErrorCode_INVALID_FIRMWARE_CODE {
            get {
                return ResourceManager.GetString("TelneViaUsbException.ErrorCode.INVALID_FIRMWARE_CODE", resourceCulture);
            }
        }
        
        public static string TelneViaUsbException_ErrorCode_INVALID_FIRMWARE_DATA {
            get {
                return ResourceManager.GetString("TelneViaUsbException.ErrorCode.INVALID_FIRMWARE_DATA", resourceCulture);
            }
        }
        
        public static string TelneViaUsbException_ErrorCode_INVALID_FIRMWARE_DATA_FILE {
            get {
                return ResourceManager.GetString("TelneViaUsbException.ErrorCode.INVALID_FIRMWARE_DATA_FILE", resourceCulture);
            }
        }
        
        public static string TelneViaUsbException_ErrorCode_INVALID_FIRMWARE_FILE {
            get {
                return ResourceManager.GetString("TelneViaUsbException.ErrorCode.INVALID_FIRMWARE_FILE", resourceCulture);
            }
        }
        
        public static string TelneViaUsbException_ErrorCode_INVALID_FIRMWARE_OPERATION {
            get {
                return ResourceManager.GetString("TelneViaUsbException.ErrorCode.INVALID_FIRMWARE_OPERATION", resourceCulture);
            }
        }
        
        public static string TelneViaUsbException_ErrorCode_INVALID_REMOTE_COMMAND_PARAM {
            get {
                return ResourceManager.GetString("TelneViaUsbException.ErrorCode.INVALID_REMOTE_COMMAND_PARAM", resourceCulture);
            }
        }
        
        public static string Usb_ChipType_AS6031 {
            get {
                return ResourceManager.GetString("Usb.ChipType.AS6031", resourceCulture);
            }
        }
        
        public static string Usb_ChipType_AS6040 {
            get {
                return ResourceManager.GetString("Usb.ChipType.AS6040", resourceCulture);
            }
        }
        
        public static string Usb_ChipType_GPXX_vX {
            get {
                return ResourceManager.GetString("Usb.ChipType.GPXX_vX", resourceCulture);
            }
        }
        
        public static string Usb_ChipType_UNKNOWN {
            get {
                return ResourceManager.GetString("Usb.ChipType.UNKNOWN", resourceCulture);
            }
        }
    }
}
