using System;
using System.Xml.Serialization;
using HsDevices;
using TORBENIX.Projects;
using OBTARIX.Gui;
using TORBENIX.Basics;


namespace TORBENIX.Basics
{
    /// <summary>
    /// Lives in TORBENIX.Basics alongside TheMovieDb, though its file sits with the project code.
    /// </summary>
    class GetMetaData
    {
        public GetMetaData()
        {
            throw new ApplicationException();
        }
    }
}
