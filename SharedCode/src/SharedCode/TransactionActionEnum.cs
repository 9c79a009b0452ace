namespace SharedCode;

/// <summary>
/// What ISqlInterfaceCalls.TransactionMaintAsync does with the transaction.
/// The four first names are the ones the connection classes act on; the callers
/// spell the same actions many ways, so those spellings stand here as aliases of the same value.
/// </summary>
public enum TransactionActionEnum {
	BeginTransaction = 1,
	CommitTransaction = 2,
	RollbackTransaction = 3,
	StatusTransaction = 4,

	// Begin
	Begin = BeginTransaction,
	BEGIN = BeginTransaction,
	BeginTrans = BeginTransaction,
	Start = BeginTransaction,
	START = BeginTransaction,
	Starting = BeginTransaction,
	StartNew = BeginTransaction,
	StartTransaction = BeginTransaction,
	Open = BeginTransaction,
	Init = BeginTransaction,
	CreateTransaction = BeginTransaction,
	ADD = BeginTransaction,
	TrnBegin = BeginTransaction,
	tranBegin = BeginTransaction,
	transaction_begin = BeginTransaction,
	ccSQL_Begin = BeginTransaction,

	// Commit
	Commit = CommitTransaction,
	COMMIT = CommitTransaction,
	CommitTrans = CommitTransaction,
	CommitAll = CommitTransaction,
	TransactionCommit = CommitTransaction,
	COMPLETE = CommitTransaction,
	End = CommitTransaction,
	TrnCommit = CommitTransaction,
	TMCommit = CommitTransaction,
	tranEnd = CommitTransaction,
	transaction_commit = CommitTransaction,
	ccSQL_Commit = CommitTransaction,

	// Rollback
	Rollback = RollbackTransaction,
	RollBack = RollbackTransaction,
	ROLLBACK = RollbackTransaction,
	RollbackTrans = RollbackTransaction,
	RolledBack = RollbackTransaction,
	TransactionRollback = RollbackTransaction,
	AbortTransaction = RollbackTransaction,
	Abort = RollbackTransaction,
	CANCEL = RollbackTransaction,
	Undo = RollbackTransaction,
	KillTransaction = RollbackTransaction,
	TrnRollback = RollbackTransaction,
	TMRollback = RollbackTransaction,
	tranAbort = RollbackTransaction,
	transaction_rollback = RollbackTransaction,
	ccSQL_Rollback = RollbackTransaction
}
