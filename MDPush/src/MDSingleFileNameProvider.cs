/*
 * Name provider for a one-file download: it returns the fixed local path for the content it was
 * built with, and an empty string for any other.
 */
using System;

namespace MDPush
{
    public class MDSingleFileNameProvider : IDownloadFileNameProvider
    {
        private MDFileContent fileContent;
        private string localFileName;

        public MDSingleFileNameProvider(MDFileContent fileContent, string localFileName)
        {
            this.fileContent = fileContent;
            this.localFileName = localFileName;
        }

        public string GetLocalFileName(MDFileContent fileContent)
        {
            // Matching follows MDFileContent.Equals, which is reference equality unless that type
            // overrides it.
            if (fileContent.Equals(this.fileContent))
            {
                return this.localFileName;
            }

            return string.Empty;
        }
    }
}
