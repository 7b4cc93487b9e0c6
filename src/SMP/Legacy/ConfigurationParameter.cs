/*
 * Base class for one parameter as held in a stored configuration. It pairs fixed attributes, set
 * once by the constructor, with changeable text, raw data and a tag. Subclasses supply the Text
 * form, its Validity and a copy routine. Storage forwards to Text unless overridden, and it is
 * what configuration files read and write. ToString shows Text for a valid value and a localized
 * validity message otherwise, and Clone adds a separate copy of the Data bytes.
 */
using System;

using Selvinex.Common;

namespace Selvinex.SMP.Legacy
{
    /// <summary>
    /// Represents a module parameter within the stored configuration.
    /// </summary>
    public abstract class ConfigurationParameter
    {
        #region Properties

        /// <summary>
        /// Gets the type of the Selvinex SMP parameter.
        /// </summary>
        public SmpDataType Type { get; private set; }
        /// <summary>
        /// Gets the name of the parameter as it occurs in the smp file of the Selvinex SMP.
        /// </summary>
        public SmpAdiParamCode Code { get; private set; }
        /// <summary>
        /// Gets the user type required for reading the module parameter.
        /// </summary>
        public SmpUserType Read { get; private set; }
        /// <summary>
        /// Gets the user type required for writing the module parameter.
        /// </summary>
        public SmpUserType Write { get; private set; }
        /// <summary>
        /// Gets the group which this module parameter belongs to.
        /// </summary>
        public Enum Group { get; private set; }
        /// <summary>
        /// Gets or sets the actual data packet of the module parameter as it is represented in the Selvinex SMP.
        /// </summary>
        public byte[] Data { get; set; }
        /// <summary>
        /// Gets or sets the textual value of the module parameter as it is stored in the configuration file.
        /// </summary>
        public virtual string Storage
        {
            // Storage is the form read from and written to configuration files; by default it is
            // the same as Text, and a subclass may override it to store a different form.
            get { return Text; } 
            set { Text = value; }
        }
        /// <summary>
        /// Gets or sets the generic user-defined tag to attach to the module parameter.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Subclasses define how the value is formatted and parsed.
        /// </summary>
        public abstract string Text { get; set; }

        /// <summary>
        /// ConfigurationFile.Load keeps the raw text in Tag for any state other than Valid.
        /// </summary>
        public abstract ConfigurationParameterDataValidity Validity { get; }

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationParameter"/> class by using the specified parameter attributes.
        /// </summary>
        /// <param name="type">The data type of the parameter.</param>
        /// <param name="code">The code of the parameter.</param>
        /// <param name="read">The user type required for reading the parameter.</param>
        /// <param name="write">The user type required for writing the parameter.</param>
        /// <param name="group">The group which the parameter belongs to.</param>
        protected ConfigurationParameter(SmpDataType type, SmpAdiParamCode code, SmpUserType read, SmpUserType write, Enum group) 
        {
            // These attributes are set only here, because their setters are private.
            Type = type;
            Code = code;
            Read = read;
            Write = write;
            Group = group;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Converts the whole object to its equivalent string representation.
        /// </summary>
        /// <returns>An object that represents the current numeric value of this instance.</returns>
        public override string ToString()
        {
            // An invalid value shows the localized name of its validity state instead of whatever
            // Text holds.
            if (Validity != ConfigurationParameterDataValidity.Ok)
            {
                return Localizer.GetString(Validity);
            }

            return Text;
        }
        /// <summary>
        /// Creates a new <see cref="ConfigurationParameter"/> object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public ConfigurationParameter Clone()
        {
            // The subclass produces the copy of its own fields.
            ConfigurationParameter result = CloneConfigurationParameter();
            
            // A null Data is not copied, so the result keeps whatever the subclass copy gave it.
            if (Data != null)
            {
                // The array is cloned so the copy and the original do not share one buffer; Tag is
                // not copied here.
                result.Data = (byte[])Data.Clone();
            }

            return result;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Creates a new object that is a copy of the current configuration parameter instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        protected abstract ConfigurationParameter CloneConfigurationParameter();

        #endregion

    }
}
