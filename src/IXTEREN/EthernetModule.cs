using System;
using System.Collections.Generic;
using System.IO;

namespace Selvinex.IXTEREN
{
    /// <summary>Represents an HMS Ethernet module, based on IO.JsonSocket.</summary>
    public class EthernetModule : IO.JsonSocket
    {
        #region Properties (public)

        /// <summary>Gets generic information about the HMS module.</summary>
        public IO.HmsHicpModuleInfo Info { get; private set; }

        /// <summary>Gets descriptors for HMS parameters (AdiParameters).</summary>
        public AdiParameterDescriptor[] Descriptors { get; private set; }

        #endregion

        #region Construction (public)

        /// <summary>
        /// Descriptors starts as an empty array rather than null, so ProvideIndex fails with
        /// ParameterMetadataUnknown until one of the LoadDescriptors overloads has run.
        /// </summary>
        public EthernetModule(IO.GenericEthernet port, IO.HmsHicpModuleInfo info) : base(port, info.IpAddress)
        {
            Info = info;
            Descriptors = new AdiParameterDescriptor[0];
        }

        #endregion

        #region Methods (public)

        /// <summary>Checks if the JSON-RPC Ethernet connection is active and if the expected module detected.</summary>
        /// <exception cref="EthernetModuleError">If the connection fails or a module with a different MAC address is detected.</exception>
        public void CheckConnection()
        {
            try
            {
                // Compares the MAC address reported by the module with the one in Info, so a
                // different device answering at the same IP address is rejected even though the
                // socket works.
                if (!Common.Bytes.Identical(NetworkEthstatus().MacAddress.GetAddressBytes(), Info.MacAddress.GetAddressBytes()))
                    throw new Common.ErrorInfo(Common.Localizer.GetString(EthernetModuleErrorCode.WrongMacDetected));
            }
            catch (Exception inner)
            {
                // Every failure, including the wrong-MAC ErrorInfo thrown just above, is wrapped
                // once as CheckConnectionFailed; callers see the cause only through the inner
                // exception.
                throw new EthernetModuleError(EthernetModuleErrorCode.CheckConnectionFailed, this, inner);
            }
        }

        /// <summary>Loads the HMS parameter descriptors from an XML document.</summary>
        /// <param name="stream">A stream providing read access to an XML document.</param>
        public void LoadDescriptors(Stream stream)
        {
            try
            {
                // Descriptors is replaced only when parsing succeeds; on failure the previous
                // descriptors stay in place.
                Descriptors = AdiParameterDescriptor.CreateFromXml(stream);
            }
            catch (Exception inner)
            {
                throw new EthernetModuleError(EthernetModuleErrorCode.LoadDescriptorsFailed, this, inner);
            }
        }

        /// <summary>Loads the HMS parameter descriptors from an XML document.</summary>
        /// <param name="file">The path of a file to read.</param>
        public void LoadDescriptors(string file)
        {
            try
            {
                Descriptors = AdiParameterDescriptor.CreateFromXml(file);
            }
            catch (Exception inner)
            {
                throw new EthernetModuleError(EthernetModuleErrorCode.LoadDescriptorsFailed, this, inner);
            }
        }

        /// <summary>Loads the HMS parameter descriptors from the HMS module.</summary>
        public void LoadDescriptors()
        {
            try
            {
                // The list is built locally and assigned at the end, so a communication failure
                // partway through leaves the previous Descriptors unchanged instead of
                // half-filled.
                List<AdiParameterDescriptor> descriptors = new List<AdiParameterDescriptor>();
                // Metadata is queried by offset for all AdiCount parameters starting at 0, so a
                // descriptor's array position equals the offset later used by ReadParameter.
                foreach (IO.JsonSocketAdiMetadata metadata in AdiMetadata(IO.JsonSocketQueryMethod.Offset, 0, AdiInfo().AdiCount))
                {
                    // Enum choices are fetched only for parameters whose single element type is
                    // ENUM; any other parameter, including multi-element ones, gets an empty
                    // choice list and costs no extra request.
                    Common.NamedValue<int>[] choices = (metadata.ElementTypes.Length == 1 && metadata.ElementTypes[0] == IO.JsonSocketDataType.ENUM ? AdiEnum(metadata.InstanceNumber) : new Common.NamedValue<int>[0]);
                    descriptors.Add(AdiParameterDescriptor.CreateFromJson(metadata, choices));
                }
                Descriptors = descriptors.ToArray();
            }
            catch (Exception inner)
            {
                throw new EthernetModuleError(EthernetModuleErrorCode.LoadDescriptorsFailed, this, inner);
            }
        }

        /// <summary>Searches for an index of a parameter by its code.</summary>
        /// <param name="code">The parameter code to search for.</param>
        /// <returns>The index of a parameter.</returns>
        /// <exception cref="EthernetModuleError">If the code is not available.</exception>
        public int ProvideIndex(IxterenParameterCode code)
        {
            int index;
            try
            {
                // Returns the position of the first descriptor with this code; with duplicate
                // codes the later ones are never reached.
                index = Array.FindIndex(Descriptors, descriptor => descriptor.Code == code);
                if (index < 0)
                    throw new Common.ErrorInfo(Common.Localizer.GetString(EthernetModuleErrorCode.ParameterMetadataUnknown, Common.Localizer.GetString(code)));
                return index;
            }
            catch (Exception inner)
            {
                // The not-found ErrorInfo thrown above ends up as the inner exception of
                // ProvideIndexFailed, so callers get two nested messages for one missing code.
                throw new EthernetModuleError(Common.Localizer.GetString(EthernetModuleErrorCode.ProvideIndexFailed, Common.Localizer.GetString(code)), this, inner);
            }
        }

        /// <summary>Reads the parameter from <see cref="EthernetModule"/>.</summary>
        /// <param name="code">The code of the parameter to read.</param>
        /// <returns>The read parameter and its new data.</returns>
        public AdiParameter ReadParameter(IxterenParameterCode code)
        {
            try
            {
                int index = ProvideIndex(code);

                AdiParameter parameter = new AdiParameter(Descriptors[index]);
                // Reads exactly one entry by offset, so index must be the position within
                // Descriptors from ProvideIndex, not the parameter code.
                IO.JsonSocketAdiData data = AdiData(IO.JsonSocketQueryMethod.Offset, index, 1)[0];
                // The per-item result code is checked before the data is used, so a rejected read
                // never reaches HasValidData.
                AssertResultCode(data.ResultCode);

                parameter.Data = data.ValueData;
                // Data that does not fit the descriptor is refused here instead of being handed to
                // the caller.
                if (!parameter.HasValidData)
                    throw new Common.ErrorInfo(Common.Localizer.GetString(EthernetModuleErrorCode.ParameterDataInvalid, Common.Localizer.GetString(code)));

                return parameter;
            }
            catch (Exception inner)
            {
                throw new EthernetModuleError(Common.Localizer.GetString(EthernetModuleErrorCode.ReadParameterFailed, Common.Localizer.GetString(code)), this, inner);
            }
        }

        /// <summary>Writes the data of a parameter to the input of <see cref="EthernetModule"/>.</summary>
        /// <param name="parameter">The parameter to write (including its data).</param>
        public void WriteParameter(AdiParameter parameter)
        {
            try
            {
                if (!parameter.HasValidData)
                    throw new Common.ErrorInfo(Common.Localizer.GetString(EthernetModuleErrorCode.ParameterDataInvalid, parameter.Descriptor.Name));

                // Writes address the parameter by its code cast to int, unlike reads, which
                // address it by its offset in Descriptors.
                AdiUpdate((int)parameter.Descriptor.Code, parameter.Data);
            }
            catch (Exception inner)
            {
                throw new EthernetModuleError(Common.Localizer.GetString(EthernetModuleErrorCode.WriteParameterFailed, parameter.Descriptor.Name), this, inner);
            }
        }

        /// <summary>Writes a parameter (define type and value) to the input of <see cref="EthernetModule"/>.</summary>
        /// <param name="code">The code of the parameter to write.</param>
        /// <param name="value">A new (numeric) value for the parameter.</param>
        /// <param name="element">The index of the parameter's element to send.</param>
        /// <param name="index">The index of the parameter instance to send.</param>
        public void WriteParameter(IxterenParameterCode code, double value, int element, int index)
        {
            try
            {
                // A fresh parameter is built from the descriptor, so only the given element and
                // instance are set from value; the rest of Data keeps whatever the new
                // AdiParameter holds.
                AdiParameter parameter = new AdiParameter(Descriptors[ProvideIndex(code)]);
                parameter.SetValue(value, element, index);
                AdiUpdate((int)code, parameter.Data);
            }
            catch (Exception inner)
            {
                throw new EthernetModuleError(Common.Localizer.GetString(EthernetModuleErrorCode.WriteParameterFailed, Common.Localizer.GetString(code)), this, inner);
            }
        }

        /// <summary>Writes a parameter (define type and value) to the input of <see cref="EthernetModule"/>.</summary>
        /// <param name="code">The code of the parameter to write.</param>
        /// <param name="value">A new (numeric) value for the parameter.</param>
        /// <param name="element">The index of the parameter's element to send.</param>
        public void WriteParameter(IxterenParameterCode code, double value, int element) => WriteParameter(code, value, element, 0);

        /// <summary>Writes a parameter (define type and value) to the input of <see cref="EthernetModule"/>.</summary>
        /// <param name="code">The code of the parameter to write.</param>
        /// <param name="value">A new (numeric) value for the parameter.</param>
        public void WriteParameter(IxterenParameterCode code, double value) => WriteParameter(code, value, 0, 0);

        /// <summary>Writes a parameter (define type and value) to the input of <see cref="EthernetModule"/>.</summary>
        /// <param name="code">The code of the parameter to write.</param>
        /// <param name="text">A new (textual) value for the parameter.</param>
        /// <param name="element">The index of the parameter's element to send.</param>
        public void WriteParameter(IxterenParameterCode code, string text, int element)
        {
            try
            {
                AdiParameter parameter = new AdiParameter(Descriptors[ProvideIndex(code)]);
                parameter.SetText(text, element);
                AdiUpdate((int)code, parameter.Data);
            }
            catch (Exception inner)
            {
                throw new EthernetModuleError(Common.Localizer.GetString(EthernetModuleErrorCode.WriteParameterFailed, Common.Localizer.GetString(code)), this, inner);
            }
        }

        /// <summary>Writes a parameter (define type and value) to the input of <see cref="EthernetModule"/>.</summary>
        /// <param name="code">The code of the parameter to write.</param>
        /// <param name="text">A new (textual) value for the parameter.</param>
        public void WriteParameter(IxterenParameterCode code, string text)
        {
            try
            {
                AdiParameter parameter = new AdiParameter(Descriptors[ProvideIndex(code)]);
                parameter.SetText(text);
                AdiUpdate((int)code, parameter.Data);
            }
            catch (Exception inner)
            {
                throw new EthernetModuleError(Common.Localizer.GetString(EthernetModuleErrorCode.WriteParameterFailed, Common.Localizer.GetString(code)), this, inner);
            }
        }

        /// <summary>Uploads a binary file to the module.</summary>
        /// <param name="path">The full destination path of the file on the module.</param>
        /// <param name="data">The binary file data.</param>
        public void UploadFile(string path, byte[] data)
        {
            try
            {
                // File transfers go through the port's FTP methods to Host, not through the
                // JSON-RPC socket.
                Port.FtpUploadFile(Host, path, data);
            }
            catch (Exception inner)
            {
                // Only the file name, not the full module path, appears in the error message;
                // DeleteFile reports the full path.
                throw new EthernetModuleError(Common.Localizer.GetString(EthernetModuleErrorCode.UploadFileFailed, Path.GetFileName(path)), this, inner);
            }
        }

        /// <summary>Downloads a binary file from the module.</summary>
        /// <param name="path">The full origin path of the file on the module.</param>
        /// <returns>The binary file data.</returns>
        public byte[] DownloadFile(string path)
        {
            try
            {
                return Port.FtpDownloadFile(Host, path);
            }
            catch (Exception inner)
            {
                throw new EthernetModuleError(Common.Localizer.GetString(EthernetModuleErrorCode.DownloadFileFailed, Path.GetFileName(path)), this, inner);
            }
        }

        /// <summary>Deletes a file located on the module.</summary>
        /// <param name="path">The full path of the file on the module.</param>
        public void DeleteFile(string path)
        {
            try
            {
                Port.FtpDeleteFile(Host, path);
            }
            catch (Exception inner)
            {
                throw new EthernetModuleError(Common.Localizer.GetString(EthernetModuleErrorCode.DeleteFileFailed, path), this, inner);
            }
        }

        /// <summary>Lists all the files and subdirectories present in a directory located on the module.</summary>
        /// <param name="directory">The full path of the directory on the module.</param>
        /// <returns>An array of strings containing the names (not paths) of all the files and subdirectories.</returns>
        public string[] ListDirectory(string directory)
        {
            try
            {
                return Port.FtpListDirectory(Host, directory);
            }
            catch (Exception inner)
            {
                throw new EthernetModuleError(Common.Localizer.GetString(EthernetModuleErrorCode.ListDirectoryFailed, directory), this, inner);
            }
        }

        /// <summary>Lists all the files and subdirectories present in the root of the module.</summary>
        /// <returns>An array of strings containing the names (not paths) of all the files and subdirectories.</returns>
        public string[] ListDirectory() => ListDirectory(string.Empty);

        /// <summary>Creates a new directory on the module.</summary>
        /// <param name="directory">The full path of the new directory to be created.</param>
        public void MakeDirectory(string directory)
        {
            try
            {
                Port.FtpMakeDirectory(Host, directory);
            }
            catch (Exception inner)
            {
                throw new EthernetModuleError(Common.Localizer.GetString(EthernetModuleErrorCode.MakeDirectoryFailed, directory), this, inner);
            }
        }

        /// <summary>Deletes an empty directory located on the module.</summary>
        /// <param name="directory">The full path of the directory to be deleted.</param>
        public void RemoveDirectory(string directory)
        {
            try
            {
                Port.FtpRemoveDirectory(Host, directory);
            }
            catch (Exception inner)
            {
                throw new EthernetModuleError(Common.Localizer.GetString(EthernetModuleErrorCode.RemoveDirectoryFailed, directory), this, inner);
            }
        }

        #endregion
    }
}
