namespace Breeze2.Strings {
    internal partial class CyviVex {
        
        internal static string imported_country_code_DE {
            get {
                return ResourceManager.GetString("imported_country_code_DE", resourceCulture);
            }
        }
        
        internal static string imported_country_code_DG {
            get {
                return ResourceManager.GetString("imported_country_code_DG", resourceCulture);
            }
        }
        
        internal static string imported_country_code_DJ {
            get {
                return ResourceManager.GetString("imported_country_code_DJ", resourceCulture);
            }
        }
        
        internal static string imported_country_code_DK {
            get {
                return ResourceManager.GetString("imported_country_code_DK", resourceCulture);
            }
        }
        
        internal static string imported_country_code_DM {
            get {
                return ResourceManager.GetString("imported_country_code_DM", resourceCulture);
            }
        }
        
        internal static string imported_country_code_DO {
            get {
                return ResourceManager.GetString("imported_country_code_DO", resourceCulture);
            }
        }
        
        internal static string imported_country_code_DZ {
            get {
                return ResourceManager.GetString("imported_country_code_DZ", resourceCulture);
            }
        }
        
        internal static string imported_country_code_EA {
            get {
                return ResourceManager.GetString("imported_country_code_EA", resourceCulture);
            }
        }
        
        internal static string imported_country_code_EC {
            get {
                return ResourceManager.GetString("imported_country_code_EC", resourceCulture);
            }
        }
        
        internal static string imported_country_code_EE {
            get {
                return ResourceManager.GetString("imported_country_code_EE", resourceCulture);
            }
        }
        
        internal static string imported_country_code_EG {
            get {
                return ResourceManager.GetString("imported_country_code_EG", resourceCulture);
            }
        }
        
        internal static string imported_country_code_EH {
            get {
                return ResourceManager.GetString("imported_country_code_EH", resourceCulture);
            }
        }
        
        internal static string imported_country_code_ER {
            get {
                return ResourceManager.GetString("imported_country_code_ER", resourceCulture);
            }
        }
        
        internal static string imported_country_code_ES {
            get {
                return ResourceManager.GetString("imported_country_code_ES", resourceCulture);
            }
        }
        
        internal static string imported_country_code_ET {
            get {
                return ResourceManager.GetString("imported_country_code_ET", resourceCulture);
            }
        }
        
        internal static string imported_country_code_EU {
            get {
                return ResourceManager.GetString("imported_country_code_EU", resourceCulture);
            }
        }
        
        internal static string imported_country_code_EZ {
            get {
                return ResourceManager.GetString("imported_country_code_EZ", resourceCulture);
            }
        }
        
        internal static string imported_country_code_FI {
            get {
                return ResourceManager.GetString("imported_country_code_FI", resourceCulture);
            }
        }
        
        internal static string imported_country_code_FJ {
            get {
                return ResourceManager.GetString("imported_country_code_FJ", resourceCulture);
            }
        }
        
        internal static string imported_country_code_FK {
            get {
                return ResourceManager.GetString("imported_country_code_FK", resourceCulture);
            }
        }
        
        internal static string imported_country_code_FM {
            get {
                return ResourceManager.GetString("imported_country_code_FM", resourceCulture);
            }
        }
        
        internal static string imported_country_code_FO {
            get {
                return ResourceManager.GetString("imported_country_code_FO", resourceCulture);
            }
        }
        
        internal static string imported_country_code_FR {
            get {
                return ResourceManager.GetString("imported_country_code_FR", resourceCulture);
            }
        }
        
        internal static string imported_country_code_GA {
            get {
                return ResourceManager.GetString("imported_country_code_GA", resourceCulture);
            }
        }
        
        internal static string imported_country_code_GB {
            get {
                return ResourceManager.GetString("imported_country_code_GB", resourceCulture);
            }
        }
        
        internal static string imported_country_code_GD {
            get {
                return ResourceManager.GetString("imported_country_code_GD", resourceCulture);
            }
        }
        
        internal static string imported_country_code_GE {
            get {
                return ResourceManager.GetString("imported_country_code_GE", resourceCulture);
            }
        }
        
        internal static string imported_country_code_GF {
            get {
                return ResourceManager.GetString("imported_country_code_GF", resourceCulture);
            }
        }
        
        internal static string imported_country_code_GG {
            get {
                return ResourceManager.GetString("imported_country_code_GG", resourceCulture);
            }
        }
        
        internal static string imported_country_code_GH {
            get {
                return ResourceManager.GetString("imported_country_code_GH", resourceCulture);
            }
        }
        
        internal static string imported_country_code_GI {
            get {
                return ResourceManager.GetString("imported_country_code_GI", resourceCulture);
            }
        }
        
        internal static string imported_country_code_GL {
            get {
                return ResourceManager.GetString("imported_country_code_GL", resourceCulture);
            }
        }
        
        internal static string imported_country_code_GM {
            get {
                return ResourceManager.GetString("imported_country_code_GM", resourceCulture);
            }
        }
        
        internal static string imported_country_code_GN {
            get {
                return ResourceManager.GetString("imported_country_code_GN", resourceCulture);
            }
        }
        
        internal static string imported_country_code_GP {
            get {
                return ResourceManager.GetString("imported_country_code_GP", resourceCulture);
            }
        }
        
        internal static string imported_country_code_GQ {
            get {
                return ResourceManager.GetString("imported_country_code_GQ", resourceCulture);
            }
        }
        
        internal static string imported_country_code_GR {
            get {
                return ResourceManager.GetString("imported_country_code_GR", resourceCulture);
            }
        }
        
        internal static string imported_country_code_GS {
            get {
                return ResourceManager.GetString("imported_country_code_GS", resourceCulture);
            }
        }
        
        internal static string imported_country_code_GT {
            get {
                return ResourceManager.GetString("imported_country_code_GT", resourceCulture);
            }
        }
        
        internal static string imported_country_code_GU {
            get {
                return ResourceManager.GetString("imported_country_code_GU", resourceCulture);
            }
        }
        
        internal static string imported_country_code_GW {
            get {
                return ResourceManager.GetString("imported_country_code_GW", resourceCulture);
            }
        }
        
        internal static string imported_country_code_GY {
            get {
                return ResourceManager.GetString("imported_country_code_GY", resourceCulture);
            }
        }
        
        internal static string imported_country_code_HK {
            get {
                return ResourceManager.GetString("imported_country_code_HK", resourceCulture);
            }
        }
        
        internal static string imported_country_code_HM {
            get {
                return ResourceManager.GetString("imported_country_code_HM", resourceCulture);
            }
        }
        
        internal static string imported_country_code_HN {
            get {
                return ResourceManager.GetString("imported_country_code_HN", resourceCulture);
            }
        }
        
        internal static string imported_country_code_HR {
            get {
                return ResourceManager.GetString("imported_country_code_HR", resourceCulture);
            }
        }
        
        internal static string imported_country_code_HT {
            get {
                return ResourceManager.GetString("imported_country_code_HT", resourceCulture);
            }
        }
        
        internal static string imported_country_code_HU {
            get {
                return ResourceManager.GetString("imported_country_code_HU", resourceCulture);
            }
        }
        
        internal static string imported_country_code_IC {
            get {
                return ResourceManager.GetString("imported_country_code_IC", resourceCulture);
            }
        }
        
        internal static string imported_country_code_ID {
            get {
                return ResourceManager.GetString("imported_country_code_ID", resourceCulture);
            }
        }
        
        internal static string imported_country_code_IE {
            get {
                return ResourceManager.GetString("imported_country_code_IE", resourceCulture);
            }
        }
        
        internal static string imported_country_code_IL {
            get {
                return ResourceManager.GetString("imported_country_code_IL", resourceCulture);
            }
        }
        
        internal static string imported_country_code_IM {
            get {
                return ResourceManager.GetString("imported_country_code_IM", resourceCulture);
            }
        }
        
        internal static string imported_country_code_IN {
            get {
                return ResourceManager.GetString("imported_country_code_IN", resourceCulture);
            }
        }
        
        internal static string imported_country_code_IO {
            get {
                return ResourceManager.GetString("imported_country_code_IO", resourceCulture);
            }
        }
        
        internal static string imported_country_code_IQ {
            get {
                return ResourceManager.GetString("imported_country_code_IQ", resourceCulture);
            }
        }
        
        internal static string imported_country_code_IR {
            get {
                return ResourceManager.GetString("imported_country_code_IR", resourceCulture);
            }
        }
        
        internal static string imported_country_code_IS {
            get {
                return ResourceManager.GetString("imported_country_code_IS", resourceCulture);
            }
        }
        
        internal static string imported_country_code_IT {
            get {
                return ResourceManager.GetString("imported_country_code_IT", resourceCulture);
            }
        }
        
        internal static string imported_country_code_JE {
            get {
                return ResourceManager.GetString("imported_country_code_JE", resourceCulture);
            }
        }
        
        internal static string imported_country_code_JM {
            get {
                return ResourceManager.GetString("imported_country_code_JM", resourceCulture);
            }
        }
        
        internal static string imported_country_code_JO {
            get {
                return ResourceManager.GetString("imported_country_code_JO", resourceCulture);
            }
        }
        
        internal static string imported_country_code_JP {
            get {
                return ResourceManager.GetString("imported_country_code_JP", resourceCulture);
            }
        }
        
        internal static string imported_country_code_KE {
            get {
                return ResourceManager.GetString("imported_country_code_KE", resourceCulture);
            }
        }
        
        internal static string imported_country_code_KG {
            get {
                return ResourceManager.GetString("imported_country_code_KG", resourceCulture);
            }
        }
        
        internal static string imported_country_code_KH {
            get {
                return ResourceManager.GetString("imported_country_code_KH", resourceCulture);
            }
        }
        
        internal static string imported_country_code_KI {
            get {
                return ResourceManager.GetString("imported_country_code_KI", resourceCulture);
            }
        }
        
        internal static string imported_country_code_KM {
            get {
                return ResourceManager.GetString("imported_country_code_KM", resourceCulture);
            }
        }
        
        internal static string imported_country_code_KN {
            get {
                return ResourceManager.GetString("imported_country_code_KN", resourceCulture);
            }
        }
        
        internal static string imported_country_code_KP {
            get {
                return ResourceManager.GetString("imported_country_code_KP", resourceCulture);
            }
        }
        
        internal static string imported_country_code_KR {
            get {
                return ResourceManager.GetString("imported_country_code_KR", resourceCulture);
            }
        }
        
        internal static string imported_country_code_KW {
            get {
                return ResourceManager.GetString("imported_country_code_KW", resourceCulture);
            }
        }
        
        internal static string imported_country_code_KY {
            get {
                return ResourceManager.GetString("imported_country_code_KY", resourceCulture);
            }
        }
        
        internal static string imported_country_code_KZ {
            get {
                return ResourceManager.GetString("imported_country_code_KZ", resourceCulture);
            }
        }
        
        internal static string imported_country_code_LA {
            get {
                return ResourceManager.GetString("imported_country_code_LA", resourceCulture);
            }
        }
        
        internal static string imported_country_code_LB {
            get {
                return ResourceManager.GetString("imported_country_code_LB", resourceCulture);
            }
        }
        
        internal static string imported_country_code_LC {
            get {
                return ResourceManager.GetString("imported_country_code_LC", resourceCulture);
            }
        }
        
        internal static string imported_country_code_LI {
            get {
                return ResourceManager.GetString("imported_country_code_LI", resourceCulture);
            }
        }
        
        internal static string imported_country_code_LK {
            get {
                return ResourceManager.GetString("imported_country_code_LK", resourceCulture);
            }
        }
        
        internal static string imported_country_code_LR {
            get {
                return ResourceManager.GetString("imported_country_code_LR", resourceCulture);
            }
        }
        
        internal static string imported_country_code_LS {
            get {
                return ResourceManager.GetString("imported_country_code_LS", resourceCulture);
            }
        }
        
        internal static string imported_country_code_LT {
            get {
                return ResourceManager.GetString("imported_country_code_LT", resourceCulture);
            }
        }
        
        internal static string imported_country_code_LU {
            get {
                return ResourceManager.GetString("imported_country_code_LU", resourceCulture);
            }
        }
        
        internal static string imported_country_code_LV {
            get {
                return ResourceManager.GetString("imported_country_code_LV", resourceCulture);
            }
        }
        
        internal static string imported_country_code_LY {
            get {
                return ResourceManager.GetString("imported_country_code_LY", resourceCulture);
            }
        }
        
        internal static string imported_country_code_MA {
            get {
                return ResourceManager.GetString("imported_country_code_MA", resourceCulture);
            }
        }
        
        internal static string imported_country_code_MC {
            get {
                return ResourceManager.GetString("imported_country_code_MC", resourceCulture);
            }
        }
        
        internal static string imported_country_code_MD {
            get {
                return ResourceManager.GetString("imported_country_code_MD", resourceCulture);
            }
        }
        
        internal static string imported_country_code_ME {
            get {
                return ResourceManager.GetString("imported_country_code_ME", resourceCulture);
            }
        }
        
        internal static string imported_country_code_MF {
            get {
                return ResourceManager.GetString("imported_country_code_MF", resourceCulture);
            }
        }
        
        internal static string imported_country_code_MG {
            get {
                return ResourceManager.GetString("imported_country_code_MG", resourceCulture);
            }
        }
        
        internal static string imported_country_code_MH {
            get {
                return ResourceManager.GetString("imported_country_code_MH", resourceCulture);
            }
        }
        
        internal static string imported_country_code_MK {
            get {
                return ResourceManager.GetString("imported_country_code_MK", resourceCulture);
            }
        }
        
        internal static string imported_country_code_ML {
            get {
                return ResourceManager.GetString("imported_country_code_ML", resourceCulture);
            }
        }
        
        internal static string imported_country_code_MM {
            get {
                return ResourceManager.GetString("imported_country_code_MM", resourceCulture);
            }
        }
        
        internal static string imported_country_code_MN {
            get {
                return ResourceManager.GetString("imported_country_code_MN", resourceCulture);
            }
        }
        
        internal static string imported_country_code_MO {
            get {
                return ResourceManager.GetString("imported_country_code_MO", resourceCulture);
            }
        }
        
        internal static string imported_country_code_MP {
            get {
                return ResourceManager.GetString("imported_country_code_MP", resourceCulture);
            }
        }
        
        internal static string imported_country_code_MQ {
            get {
                return ResourceManager.GetString("imported_country_code_MQ", resourceCulture);
            }
        }
        
        internal static string imported_country_code_MR {
            get {
                return ResourceManager.GetString("imported_country_code_MR", resourceCulture);
            }
        }
        
        internal static string imported_country_code_MS {
            get {
                return ResourceManager.GetString("imported_country_code_MS", resourceCulture);
            }
        }
        
        internal static string imported_country_code_MT {
            get {
                return ResourceManager.GetString("imported_country_code_MT", resourceCulture);
            }
        }
        
        internal static string imported_country_code_MU {
            get {
                return ResourceManager.GetString("imported_country_code_MU", resourceCulture);
            }
        }
        
        internal static string imported_country_code_MV {
            get {
                return ResourceManager.GetString("imported_country_code_MV", resourceCulture);
            }
        }
        
        internal static string imported_country_code_MW {
            get {
                return ResourceManager.GetString("imported_country_code_MW", resourceCulture);
            }
        }
        
        internal static string imported_country_code_MX {
            get {
                return ResourceManager.GetString("imported_country_code_MX", resourceCulture);
            }
        }
        
        internal static string imported_country_code_MY {
            get {
                return ResourceManager.GetString("imported_country_code_MY", resourceCulture);
            }
        }
        
        internal static string imported_country_code_MZ {
            get {
                return ResourceManager.GetString("imported_country_code_MZ", resourceCulture);
            }
        }
        
        internal static string imported_country_code_NA {
            get {
                return ResourceManager.GetString("imported_country_code_NA", resourceCulture);
            }
        }
        
        internal static string imported_country_code_NC {
            get {
                return ResourceManager.GetString("imported_country_code_NC", resourceCulture);
            }
        }
        
        internal static string imported_country_code_NE {
            get {
                return ResourceManager.GetString("imported_country_code_NE", resourceCulture);
            }
        }
        
        internal static string imported_country_code_NF {
            get {
                return ResourceManager.GetString("imported_country_code_NF", resourceCulture);
            }
        }
        
        internal static string imported_country_code_NG {
            get {
                return ResourceManager.GetString("imported_country_code_NG", resourceCulture);
            }
        }
        
        internal static string imported_country_code_NI {
            get {
                return ResourceManager.GetString("imported_country_code_NI", resourceCulture);
            }
        }
        
        internal static string imported_country_code_NL {
            get {
                return ResourceManager.GetString("imported_country_code_NL", resourceCulture);
            }
        }
        
        internal static string imported_country_code_NO {
            get {
                return ResourceManager.GetString("imported_country_code_NO", resourceCulture);
            }
        }
        
        internal static string imported_country_code_NP {
            get {
                return ResourceManager.GetString("imported_country_code_NP", resourceCulture);
            }
        }
        
        internal static string imported_country_code_NR {
            get {
                return ResourceManager.GetString("imported_country_code_NR", resourceCulture);
            }
        }
        
        internal static string imported_country_code_NU {
            get {
                return ResourceManager.GetString("imported_country_code_NU", resourceCulture);
            }
        }
        
        internal static string imported_country_code_NZ {
            get {
                return ResourceManager.GetString("imported_country_code_NZ", resourceCulture);
            }
        }
        
        internal static string imported_country_code_OM {
            get {
                return ResourceManager.GetString("imported_country_code_OM", resourceCulture);
            }
        }
        
        internal static string imported_country_code_PA {
            get {
                return ResourceManager.GetString("imported_country_code_PA", resourceCulture);
            }
        }
        
        internal static string imported_country_code_PE {
            get {
                return ResourceManager.GetString("imported_country_code_PE", resourceCulture);
            }
        }
        
        internal static string imported_country_code_PF {
            get {
                return ResourceManager.GetString("imported_country_code_PF", resourceCulture);
            }
        }
        
        internal static string imported_country_code_PG {
            get {
                return ResourceManager.GetString("imported_country_code_PG", resourceCulture);
            }
        }
        
        internal static string imported_country_code_PH {
            get {
                return ResourceManager.GetString("imported_country_code_PH", resourceCulture);
            }
        }
        
        internal static string imported_country_code_PK {
            get {
                return ResourceManager.GetString("imported_country_code_PK", resourceCulture);
            }
        }
        
        internal static string imported_country_code_PL {
            get {
                return ResourceManager.GetString("imported_country_code_PL", resourceCulture);
            }
        }
        
        internal static string imported_country_code_PM {
            get {
                return ResourceManager.GetString("imported_country_code_PM", resourceCulture);
            }
        }
        
        internal static string imported_country_code_PN {
            get {
                return ResourceManager.GetString("imported_country_code_PN", resourceCulture);
            }
        }
        
        internal static string imported_country_code_PR {
            get {
                return ResourceManager.GetString("imported_country_code_PR", resourceCulture);
            }
        }
        
        internal static string imported_country_code_PS {
            get {
                return ResourceManager.GetString("imported_country_code_PS", resourceCulture);
            }
        }
        
        internal static string imported_country_code_PT {
            get {
                return ResourceManager.GetString("imported_country_code_PT", resourceCulture);
            }
        }
        
        internal static string imported_country_code_PW {
            get {
                return ResourceManager.GetString("imported_country_code_PW", resourceCulture);
            }
        }
        
        internal static string imported_country_code_PY {
            get {
                return ResourceManager.GetString("imported_country_code_PY", resourceCulture);
            }
        }
        
        internal static string imported_country_code_QA {
            get {
                return ResourceManager.GetString("imported_country_code_QA", resourceCulture);
            }
        }
        
        internal static string imported_country_code_QO {
            get {
                return ResourceManager.GetString("imported_country_code_QO", resourceCulture);
            }
        }
        
        internal static string imported_country_code_RE {
            get {
                return ResourceManager.GetString("imported_country_code_RE", resourceCulture);
            }
        }
        
        internal static string imported_country_code_RO {
            get {
                return ResourceManager.GetString("imported_country_code_RO", resourceCulture);
            }
        }
        
        internal static string imported_country_code_RS {
            get {
                return ResourceManager.GetString("imported_country_code_RS", resourceCulture);
            }
        }
        
        internal static string imported_country_code_RU {
            get {
                return ResourceManager.GetString("imported_country_code_RU", resourceCulture);
            }
        }
        
        internal static string imported_country_code_RW {
            get {
                return ResourceManager.GetString("imported_country_code_RW", resourceCulture);
            }
        }
        
        internal static string imported_country_code_SA {
            get {
                return ResourceManager.GetString("imported_country_code_SA", resourceCulture);
            }
        }
        
        internal static string imported_country_code_SB {
            get {
                return ResourceManager.GetString("imported_country_code_SB", resourceCulture);
            }
        }
        
        internal static string imported_country_code_SC {
            get {
                return ResourceManager.GetString("imported_country_code_SC", resourceCulture);
            }
        }
        
        internal static string imported_country_code_SD {
            get {
                return ResourceManager.GetString("imported_country_code_SD", resourceCulture);
            }
        }
        
        internal static string imported_country_code_SE {
            get {
                return ResourceManager.GetString("imported_country_code_SE", resourceCulture);
            }
        }
        
        internal static string imported_country_code_SG {
            get {
                return ResourceManager.GetString("imported_country_code_SG", resourceCulture);
            }
        }
        
        internal static string imported_country_code_SH {
            get {
                return ResourceManager.GetString("imported_country_code_SH", resourceCulture);
            }
        }
        
        internal static string imported_country_code_SI {
            get {
                return ResourceManager.GetString("imported_country_code_SI", resourceCulture);
            }
        }
        
        internal static string imported_country_code_SJ {
            get {
                return ResourceManager.GetString("imported_country_code_SJ", resourceCulture);
            }
        }
        
        internal static string imported_country_code_SK {
            get {
                return ResourceManager.GetString("imported_country_code_SK", resourceCulture);
            }
        }
        
        internal static string imported_country_code_SL {
            get {
                return ResourceManager.GetString("imported_country_code_SL", resourceCulture);
            }
        }
        
        internal static string imported_country_code_SM {
            get {
                return ResourceManager.GetString("imported_country_code_SM", resourceCulture);
            }
        }
        
        internal static string imported_country_code_SN {
            get {
                return ResourceManager.GetString("imported_country_code_SN", resourceCulture);
            }
        }
        
        internal static string imported_country_code_SO {
            get {
                return ResourceManager.GetString("imported_country_code_SO", resourceCulture);
            }
        }
        
        internal static string imported_country_code_SR {
            get {
                return ResourceManager.GetString("imported_country_code_SR", resourceCulture);
            }
        }
        
        internal static string imported_country_code_SS {
            get {
                return ResourceManager.GetString("imported_country_code_SS", resourceCulture);
            }
        }
        
        internal static string imported_country_code_ST {
            get {
                return ResourceManager.GetString("imported_country_code_ST", resourceCulture);
            }
        }
        
        internal static string imported_country_code_SV {
            get {
                return ResourceManager.GetString("imported_country_code_SV", resourceCulture);
            }
        }
        
        internal static string imported_country_code_SX {
            get {
                return ResourceManager.GetString("imported_country_code_SX", resourceCulture);
            }
        }
        
        internal static string imported_country_code_SY {
            get {
                return ResourceManager.GetString("imported_country_code_SY", resourceCulture);
            }
        }
        
        internal static string imported_country_code_SZ {
            get {
                return ResourceManager.GetString("imported_country_code_SZ", resourceCulture);
            }
        }
        
        internal static string imported_country_code_TA {
            get {
                return ResourceManager.GetString("imported_country_code_TA", resourceCulture);
            }
        }
        
        internal static string imported_country_code_TC {
            get {
                return ResourceManager.GetString("imported_country_code_TC", resourceCulture);
            }
        }
        
        internal static string imported_country_code_TD {
            get {
                return ResourceManager.GetString("imported_country_code_TD", resourceCulture);
            }
        }
        
        internal static string imported_country_code_TF {
            get {
                return ResourceManager.GetString("imported_country_code_TF", resourceCulture);
            }
        }
        
        internal static string imported_country_code_TG {
            get {
                return ResourceManager.GetString("imported_country_code_TG", resourceCulture);
            }
        }
        
        internal static string imported_country_code_TH {
            get {
                return ResourceManager.GetString("imported_country_code_TH", resourceCulture);
            }
        }
        
        internal static string imported_country_code_TJ {
            get {
                return ResourceManager.GetString("imported_country_code_TJ", resourceCulture);
            }
        }
        
        internal static string imported_country_code_TK {
            get {
                return ResourceManager.GetString("imported_country_code_TK", resourceCulture);
            }
        }
        
        internal static string imported_country_code_TL {
            get {
                return ResourceManager.GetString("imported_country_code_TL", resourceCulture);
            }
        }
        
        internal static string imported_country_code_TM {
            get {
                return ResourceManager.GetString("imported_country_code_TM", resourceCulture);
            }
        }
        
        internal static string imported_country_code_TN {
            get {
                return ResourceManager.GetString("imported_country_code_TN", resourceCulture);
            }
        }
        
        internal static string imported_country_code_TO {
            get {
                return ResourceManager.GetString("imported_country_code_TO", resourceCulture);
            }
        }
        
        internal static string imported_country_code_TR {
            get {
                return ResourceManager.GetString("imported_country_code_TR", resourceCulture);
            }
        }
        
        internal static string imported_country_code_TT {
            get {
                return ResourceManager.GetString("imported_country_code_TT", resourceCulture);
            }
        }
        
        internal static string imported_country_code_TV {
            get {
                return ResourceManager.GetString("imported_country_code_TV", resourceCulture);
            }
        }
        
        internal static string imported_country_code_TW {
            get {
                return ResourceManager.GetString("imported_country_code_TW", resourceCulture);
            }
        }
        
        internal static string imported_country_code_TZ {
            get {
                return ResourceManager.GetString("imported_country_code_TZ", resourceCulture);
            }
        }
        
        internal static string imported_country_code_UA {
            get {
                return ResourceManager.GetString("imported_country_code_UA", resourceCulture);
            }
        }
        
        internal static string imported_country_code_UG {
            get {
                return ResourceManager.GetString("imported_country_code_UG", resourceCulture);
            }
        }
        
        internal static string imported_country_code_UM {
            get {
                return ResourceManager.GetString("imported_country_code_UM", resourceCulture);
            }
        }
        
        internal static string imported_country_code_UN {
            get {
                return ResourceManager.GetString("imported_country_code_UN", resourceCulture);
            }
        }
        
        internal static string imported_country_code_US {
            get {
                return ResourceManager.GetString("imported_country_code_US", resourceCulture);
            }
        }
        
        internal static string imported_country_code_UY {
            get {
                return ResourceManager.GetString("imported_country_code_UY", resourceCulture);
            }
        }
        
        internal static string imported_country_code_UZ {
            get {
                return ResourceManager.GetString("imported_country_code_UZ", resourceCulture);
            }
        }
        
        internal static string imported_country_code_VA {
            get {
                return ResourceManager.GetString("imported_country_code_VA", resourceCulture);
            }
        }
        
        internal static string imported_country_code_VC {
            get {
                return ResourceManager.GetString("imported_country_code_VC", resourceCulture);
            }
        }
        
        internal static string imported_country_code_VE {
            get {
                return ResourceManager.GetString("imported_country_code_VE", resourceCulture);
            }
        }
        
        internal static string imported_country_code_VG {
            get {
                return ResourceManager.GetString("imported_country_code_VG", resourceCulture);
            }
        }
        
        internal static string imported_country_code_VI {
            get {
                return ResourceManager.GetString("imported_country_code_VI", resourceCulture);
            }
        }
        
        internal static string imported_country_code_VN {
            get {
                return ResourceManager.GetString("imported_country_code_VN", resourceCulture);
            }
        }
        
        internal static string imported_country_code_VU {
            get {
                return ResourceManager.GetString("imported_country_code_VU", resourceCulture);
            }
        }
        
        internal static string imported_country_code_WF {
            get {
                return ResourceManager.GetString("imported_country_code_WF", resourceCulture);
            }
        }
        
        internal static string imported_country_code_WS {
            get {
                return ResourceManager.GetString("imported_country_code_WS", resourceCulture);
            }
        }
        
        internal static string imported_country_code_XA {
            get {
                return ResourceManager.GetString("imported_country_code_XA", resourceCulture);
            }
        }
        
        internal static string imported_country_code_XB {
            get {
                return ResourceManager.GetString("imported_country_code_XB", resourceCulture);
            }
        }
        
        internal static string imported_country_code_XK {
            get {
                return ResourceManager.GetString("imported_country_code_XK", resourceCulture);
            }
        }
        
        internal static string imported_country_code_YE {
            get {
                return ResourceManager.GetString("imported_country_code_YE", resourceCulture);
            }
        }
        
        internal static string imported_country_code_YT {
            get {
                return ResourceManager.GetString("imported_country_code_YT", resourceCulture);
            }
        }
        
        internal static string imported_country_code_ZA {
            get {
                return ResourceManager.GetString("imported_country_code_ZA", resourceCulture);
            }
        }
        
        internal static string imported_country_code_ZM {
            get {
                return ResourceManager.GetString("imported_country_code_ZM", resourceCulture);
            }
        }
        
        internal static string imported_country_code_ZW {
            get {
                return ResourceManager.GetString("imported_country_code_ZW", resourceCulture);
            }
        }
        
        internal static string imported_country_code_ZZ {
            get {
                return ResourceManager.GetString("imported_country_code_ZZ", resourceCulture);
            }
        }
        
        internal static string incall__rotate_focus {
            get {
                return ResourceManager.GetString("incall__rotate_focus", resourceCulture);
            }
        }
        
        internal static string incall_connecting {
            get {
                return ResourceManager.GetString("incall_connecting", resourceCulture);
            }
        }
        
        internal static string incall_rotate_grid {
            get {
                return ResourceManager.GetString("incall_rotate_grid", resourceCulture);
            }
        }
        
        internal static string incall_stats_audio {
            get {
                return ResourceManager.GetString("incall_stats_audio", resourceCulture);
            }
        }
        
        internal static string incall_stats_bitrate {
            get {
                return ResourceManager.GetString("incall_stats_bitrate", resourceCulture);
            }
        }
        
        internal static string incall_stats_bitrate_value {
            get {
                return ResourceManager.GetString("incall_stats_bitrate_value", resourceCulture);
            }
        }
        
        internal static string incall_stats_codec {
            get {
                return ResourceManager.GetString("incall_stats_codec", resourceCulture);
            }
        }
        
        internal static string incall_stats_content {
            get {
                return ResourceManager.GetString("incall_stats_content", resourceCulture);
            }
        }
        
        internal static string incall_stats_contentReceiving {
            get {
                return ResourceManager.GetString("incall_stats_contentReceiving", resourceCulture);
            }
        }
        
        internal static string incall_stats_contentTransmitting {
            get {
                return ResourceManager.GetString("incall_stats_contentTransmitting", resourceCulture);
            }
        }
        
        internal static string incall_stats_encryption {
            get {
                return ResourceManager.GetString("incall_stats_encryption", resourceCulture);
            }
        }
        
        internal static string incall_stats_encryption_status {
            get {
                return ResourceManager.GetString("incall_stats_encryption_status", resourceCulture);
            }
        }
        
        internal static string incall_stats_encryption_status_off {
            get {
                return ResourceManager.GetString("incall_stats_encryption_status_off", resourceCulture);
            }
        }
        
        internal static string incall_stats_encryption_status_on {
            get {
                return ResourceManager.GetString("incall_stats_encryption_status_on", resourceCulture);
            }
        }
        
        internal static string incall_stats_frame_rate {
            get {
                return ResourceManager.GetString("incall_stats_frame_rate", resourceCulture);
            }
        }
        
        internal static string incall_stats_frame_rate_value {
            get {
                return ResourceManager.GetString("incall_stats_frame_rate_value", resourceCulture);
            }
        }
        
        internal static string incall_stats_info {
            get {
                return ResourceManager.GetString("incall_stats_info", resourceCulture);
            }
        }
        
        internal static string incall_stats_infoConference {
            get {
                return ResourceManager.GetString("incall_stats_infoConference", resourceCulture);
            }
        }
        
        internal static string incall_stats_jitter {
            get {
                return ResourceManager.GetString("incall_stats_jitter", resourceCulture);
            }
        }
        
        internal static string incall_stats_jitter_value {
            get {
                return ResourceManager.GetString("incall_stats_jitter_value", resourceCulture);
            }
        }
        
        internal static string incall_stats_loss {
            get {
                return ResourceManager.GetString("incall_stats_loss", resourceCulture);
            }
        }
        
        internal static string incall_stats_loss_percentage {
            get {
                return ResourceManager.GetString("incall_stats_loss_percentage", resourceCulture);
            }
        }
        
        internal static string incall_stats_loss_percentage_value {
            get {
                return ResourceManager.GetString("incall_stats_loss_percentage_value", resourceCulture);
            }
        }
        
        internal static string incall_stats_loss_value {
            get {
                return ResourceManager.GetString("incall_stats_loss_value", resourceCulture);
            }
        }
    }
}
