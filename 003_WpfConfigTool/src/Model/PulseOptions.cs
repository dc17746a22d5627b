namespace WpfConfigTool.Model
{
    /// <summary>
    /// Slow pulsing of the sounders: the 3-byte "PU" record (synchronise, ON period, OFF period).
    /// </summary>
    internal class PulseOptions
    {
        public bool SynchronizeSounders { get; set; }

        public byte ON_Period { get; set; }

        public byte OFF_Period { get; set; }

        public byte[] GetDataBuffer()
        {
            return new byte[] { (byte)(SynchronizeSounders ? 1 : 0), ON_Period, OFF_Period };
        }

        public void UpdatePulseOptions(byte[] data)
        {
            SynchronizeSounders = (data[0] == 1);
            ON_Period = data[1];
            OFF_Period = data[2];
        }
    }
}
