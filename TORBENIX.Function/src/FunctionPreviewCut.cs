/*
 * Shares one static list of cut areas process-wide; null until assigned.
 */
using System.Collections.Generic;
using TORBENIX.Projects;

namespace TORBENIX.Function {
    public class FunctionPreviewCut {
        public static List<CutArea> previewCutList;
    }
}
