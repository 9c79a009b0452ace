namespace SharedCode;

/// <summary>
/// The function a CogPortalCall asks the Cog portal to run. Written on the wire as its byte value,
/// so the numbers must stay as they are on both ends.
/// </summary>
public enum FunctionCallsEnum : byte {
	GetVersionAsync = 0,
	ExecuteScalerAsync = 1,
	ExecuteNonQueryAsync = 2,
	ExecuteReaderAsync = 3,
	ReadDataAsync = 4,
	TransactionMaint = 5,
	TokenManagement = 6,
	OpenDocumentFile = 7,
	ReadDocumentDataAsync = 8
}
