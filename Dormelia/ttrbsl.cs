namespace Dormelia {
    /// <summary>
    /// The MSP430 bootloader under the name the program uses, opened by a listed device.
    /// </summary>
    public class ttrbsl : MspBootloader {
        public void Connect(TTRDevice device) {
            Connect(device.SerialNumber);
        }
    }
}
