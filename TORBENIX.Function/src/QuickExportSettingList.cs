/*
 * Wraps a settable list of QuickExportSetting, which stays null until assigned.
 */
using System.Collections.Generic;

namespace TORBENIX.Function {
    public class QuickExportSettingList {
        public List<QuickExportSetting> List {
            get;
            set;
        }
    }
}
