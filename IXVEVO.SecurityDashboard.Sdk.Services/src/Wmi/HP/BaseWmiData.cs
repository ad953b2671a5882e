/*
 * Base for signed WMI commands. Subclasses supply the payload through GetData, and SetSignedData
 * stores a 256-byte signature. GetDataWithSignMod puts that signature in front of the payload and
 * checks the total against the declared command size.
 */
using System;
using System.Linq;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Wmi.HP;


namespace IXVEVO.SecurityDashboard.Sdk.Services.Wmi.HP
{
    public abstract class BaseWmiData : IWmiDataIn
    {
        protected const uint SignLength = 256;
        private readonly uint _commandSize;
        private byte[] _signedData;

        protected BaseWmiData(Command command, CommandType commandType, uint commandSize, WmiMethod? method = null)
        {
            Command = command;
            CommandType = commandType;
            // A null method becomes the enum's default value.
            WmiMethod = method.GetValueOrDefault();

            this._commandSize = commandSize;
            this._signedData = Array.Empty<byte>();
        }

        protected uint CommandSize => this._commandSize;

        public Command Command { get; }

        public CommandType CommandType { get; }

        public WmiMethod WmiMethod { get; }

        /// <summary>
        /// Call SetSignedData first when the command size counts the signature. With a size of
        /// 1024, GetData must return 768 bytes after signing, or 1024 bytes if no signature was
        /// set.
        /// </summary>
        public byte[] GetDataWithSignMod()
        {
            byte[] commandData = this._signedData.Concat(this.GetData()).ToArray();

            this.ValidateCommandData(commandData);

            return commandData; 
        }

        protected virtual void ValidateCommandData(byte[] data)
        {
            if (data.Length != this._commandSize)
            {
                throw new FormatException($"Data Buffer length is incorrect - Actual: {data.Length} Expected:{this._commandSize}");
            }
        }

        public virtual byte[] GetData() => Array.Empty<byte>();

        public void SetSignedData(byte[] signedData)
        {
            if (signedData == null)
            {
                throw new ArgumentNullException(nameof(signedData));
            }

            if (signedData.Length != SignLength)
            {
                throw new FormatException($"Signed Data Buffer length is incorrect - Actual: {signedData.Length} Expected:{SignLength}");
            }

            // The array is stored by reference, so any later change the caller makes to it alters
            // the signed output.
            this._signedData = signedData;
        }
    }
}
