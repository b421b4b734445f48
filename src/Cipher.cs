/// <summary>
/// Byte cipher for the device check: each byte is XORed with key1, then shifted by key2 and its
/// position. Decrypt undoes Encrypt.
/// </summary>
public class Cipher {
	private byte key1;
	private byte key2;

	public Cipher(byte key1, byte key2) {
		this.key1 = key1;
		this.key2 = key2;
	}

	public byte[] Encrypt(byte[] data) {
		byte[] result = new byte[data.Length];
		for (int i = 0; i < data.Length; i++) {
			result[i] = (byte)((data[i] ^ key1) + key2 + i);
		}
		return result;
	}

	public byte[] Decrypt(byte[] data) {
		byte[] result = new byte[data.Length];
		for (int i = 0; i < data.Length; i++) {
			result[i] = (byte)((byte)(data[i] - key2 - i) ^ key1);
		}
		return result;
	}
}
