/// <summary>
/// A reply or notice from the JL camera. The native side sends it as "NAME:arg0,arg1,...".
/// </summary>
public class JLMessage {
	public string name;
	public string[] args;

	public JLMessage(string message) {
		int colon = message.IndexOf(':');
		if (colon < 0) {
			name = message;
			args = new string[0];
		} else {
			name = message.Substring(0, colon);
			args = message.Substring(colon + 1).Split(',');
		}
	}

	public override string ToString() {
		return name + ":" + string.Join(",", args);
	}
}
