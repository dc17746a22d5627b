using System;

namespace WpfConfigTool.Model
{
    /// <summary>
    /// The panel's automatic test options: the 7-byte "AT" record, kept as the panel gives it.
    /// </summary>
    internal class AutoTestOptions
    {
        private const int RecordSize = 7;

        private readonly byte[] _options = new byte[RecordSize];

        public byte[] GetDataBuffer()
        {
            return (byte[])_options.Clone();
        }

        public void UpdateAutoTestOptions(byte[] data)
        {
            Buffer.BlockCopy(data, 0, _options, 0, Math.Min(data.Length, RecordSize));
        }
    }
}
