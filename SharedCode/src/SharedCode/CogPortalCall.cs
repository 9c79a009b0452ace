/*
 * Holds one request: a function selector, a token, an admin flag, a transaction id, SQL text and a
 * parameter array. It writes and reads these fields one by one through a CsonSerializer. Values
 * carry no names in the stream, so Serialize and DeSerialize must keep the same six-field order.
 */
using System.IO;

namespace SharedCode;

public class CogPortalCall {
	public FunctionCallsEnum FCall { get; set; } = FunctionCallsEnum.GetVersionAsync;
	public string Token { get; set; } = string.Empty;
	public bool AdminFlag { get; set; }

	public int TransactionId { get; set; }

	public string SqlCommandString { get; set; } = string.Empty;

	public object[] Parameters { get; set; }

	public void Serialize(CsonSerializer ser, ref MemoryStream ms) {
		ser.WriteObject(FCall, ref ms);
		ser.WriteObject(Token, ref ms);
		ser.WriteObject(AdminFlag, ref ms);
		ser.WriteObject(TransactionId, ref ms);
		ser.WriteObject(SqlCommandString, ref ms);
		ser.WriteObject(Parameters, ref ms);
	}

	public void DeSerialize(CsonSerializer ser, ref MemoryStream ms) {
		// A null read gives function 0, and a non-null value must be a boxed byte or the unboxing
		// cast throws.
		FCall = (FunctionCallsEnum)(byte)(ser.ReadObject(ref ms) ?? (byte)0);
		Token = (string)ser.ReadObject(ref ms) ?? string.Empty;
		AdminFlag = (bool)(ser.ReadObject(ref ms) ?? false);
		TransactionId = (int)(ser.ReadObject(ref ms) ?? 0);
		SqlCommandString = (string)ser.ReadObject(ref ms) ?? string.Empty;
		Parameters = (object[])ser.ReadObject(ref ms);
	}

}
