/*
 * Process-wide document storage location, hosting type and network credentials, set during startup
 * from the DocumentManagement named values.
 */
using Galteza.Data.Enums;

namespace CogDocumentManager;

public static class DocManagerData
{
	public static string? DocManagementRootPath { get; set; }

	public static FileHostingServices? DocManagementFileHostingType { get; set; }

	public static string? NetworkFileDirectoryUsername { get; set; }
	/// <summary>
	/// Holds the decrypted password, and stays null when no password is stored.
	/// </summary>
	public static string? NetworkFileDirectoryPassword { get; set; }
}
