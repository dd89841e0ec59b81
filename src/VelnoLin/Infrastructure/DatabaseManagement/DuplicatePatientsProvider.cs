/*
 * Finds patients in a SQL Server database that look like duplicates: either they share a non-empty
 * card id, or they have no card id and share first name, last name and birthday.
 * GetDuplicatePatientsAsync checks its inputs and reads the schema version. It then builds one
 * T-SQL statement through ProvideDuplicatePatientsSqlQuery, which adds the
 * GetLegacyS4PatientViewQuery CTE for older schemas. It runs that statement and maps each row to a
 * DuplicatePatientDto. The total count is taken from the first row, and an unreadable schema
 * version yields an empty result with a total of zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.SqlServer;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
	public abstract class DuplicatePatientsProvider
	{
		/// <summary>
		/// Schemas older than this version are queried through the legacy Patient CTE instead of
		/// the Patient table's CardId column. For example, 5.6 takes the legacy path, while 5.7 and
		/// 5.8 take the current one.
		/// </summary>
		public static readonly Version dbSchemaMinVersionWithPatientCardId = new Version( 5, 7 );


		/// <param name="databaseDescriptor">
		/// The descriptor object holding the necessary information to connect to the required database.
		/// The database may be the actual running database </param>
		/// <param name="maxAmount">
		/// Optional argument to cap the amount returned in the  list of duplicates.
		/// NULL (no cap, returns all data) if nothing has been been passed in.</param>
		/// <returns>
		/// A Task  containing a dto that holds the records found
		/// </returns>
		public static async Task<DuplicatePatientsDto> GetDuplicatePatientsAsync( DatabaseDescriptor databaseDescriptor
																									, int? maxAmount = null
																									, CancellationToken cancellationToken = default )
		{
			Assertion.NotNull( databaseDescriptor, nameof( databaseDescriptor ) );
			// Only SQL Server is accepted, because the query below uses T-SQL constructs such as
			// TOP, windowed COUNT and bracketed identifiers.
			databaseDescriptor.Assert( DatabaseSystemName.SqlServer );
			// The cap must be null (no cap) or at least 1, so 0 or a negative value is rejected
			// here before any SQL is built.
			Assertion.IsTrue( !maxAmount.HasValue || maxAmount > 0, "Unexpected maxAmount value. A value > 0 was expected." );
			Assertion.NotNull( cancellationToken, nameof( cancellationToken ) );

			// The string is built up front and is used only for the duplicate query; the schema
			// lookup below receives the descriptor itself.
			string connectionString = databaseDescriptor.BuildConnectionString();

			Version dbSchemaVersion = await SidexisDatabaseManagement.TryGetDbSchemaVersionAsync( databaseDescriptor
																																			, cancellationToken ).ConfigureAwait( false );

			// A null version is handled by returning an empty, zero-count result without querying
			// patients at all.
			if (null == dbSchemaVersion)
			{
				return new DuplicatePatientsDto
				{
					DuplicatePatients = Enumerable.Empty<DuplicatePatientDto>(),
					DuplicatePatientsTotalAmount = 0
				};
			}

			// Version comparison is component-wise, so 5.6 gives true and 5.7 gives false.
			bool useLegacyS4Schema = dbSchemaVersion < dbSchemaMinVersionWithPatientCardId;

			string query = ProvideDuplicatePatientsSqlQuery( useLegacyS4Schema
																						, maxAmount );

			// This is captured by the row-mapping lambda. It stays null when no row is read, which
			// the final result turns into 0.
			int? foundPatients = null;

			// The generic arguments pin the call to System.Data.SqlClient types, and each returned
			// record is converted by the lambda below.
			IEnumerable<DuplicatePatientDto> duplicatePatients = await new Database<System.Data.SqlClient.SqlConnection, System.Data.SqlClient.SqlCommand>()
																												.QueryAsync<System.Data.SqlClient.SqlParameter, DuplicatePatientDto>( connectionString
																																		, query
																																		, record =>
																																			{
																																				// AmountFound comes from COUNT(1) OVER () in the
																																				// final SELECT and carries the same value on every
																																				// row, so reading it once is enough. The window
																																				// count is evaluated before TOP trims the rows. With
																																				// 120 duplicates and maxAmount 50, for instance, 50
																																				// rows come back and each carries 120.
																																				if (!foundPatients.HasValue)
																																				{
																																					foundPatients = record.GetValueAs<int>( "AmountFound" );
																																				}

																																				Guid guid = record.GetValueAs<Guid>( "Guid" );
																																				int patientId = record.GetValueAs<int>( "PatientId" );
																																				string firstName = record.GetValueAs<string>( "FirstName" );
																																				string lastName = record.GetValueAs<string>( "LastName" );
																																				// Birthday is read as nullable because the source
																																				// column can be NULL. Rows without a birthday still
																																				// match each other in the name-and-birthday
																																				// grouping, since PARTITION BY groups NULLs
																																				// together.
																																				DateTime? birthDate = record.GetValueAs<DateTime?>( "Birthday" );
																																				string cardId = record.GetValueAs<string>( "CardId" );
																																				// On legacy schemas this flag is computed by the
																																				// legacy CTE rather than read from a stored column.
																																				bool isCardIdExternal = record.GetValueAs<bool>( "IsCardIdExternal" );

																																				return new DuplicatePatientDto
																																				{
																																					Guid = guid,
																																					PatientId = patientId,
																																					FirstName = firstName,
																																					LastName = lastName,
																																					BirthDate = birthDate,
																																					CardId = cardId,
																																					IsCardIdExternal = isCardIdExternal
																																				};
																																			}
																																		, cancellationToken ).ConfigureAwait( false );

			// The total reflects all duplicates found, not the possibly capped number of rows in
			// DuplicatePatients.
			return new DuplicatePatientsDto
			{
				DuplicatePatientsTotalAmount = foundPatients ?? 0,
				DuplicatePatients = duplicatePatients
			};
		}

		/// <summary>
		/// The statement is assembled as one WITH chain. The optional legacy PATIENT CTE comes
		/// first, then FILTEREDPATIENTS, DUPLICATECARDID, DUPLICATEFNLNBD and PROJECTION. A final
		/// SELECT follows, with an optional TOP and a total count. Because the legacy CTE is named
		/// PATIENT, the later FROM Patient reads that CTE instead of the table when
		/// useLegacyS4Schema is true.
		/// </summary>
		private static string ProvideDuplicatePatientsSqlQuery( bool useLegacyS4Schema
																					, int? maxAmount )
		{
			// FILTEREDPATIENTS turns a null or empty CardId into NULL and right-trims the rest, so
			// 'A1 ' and 'A1' fall into the same group. Rows with a card id are counted per CardId,
			// and rows without one are counted per first name, last name and birthday. PROJECTION
			// keeps only groups with more than one member. For example, cards 'A','A','B' keep
			// both 'A' rows and drop 'B'. UNION removes identical rows, though the two branches
			// cannot overlap because one requires a card id and the other requires its absence.
			StringBuilder queryBuilder = new StringBuilder().AppendLine( "WITH " )
																		.ConditionallyAppendLine( () => useLegacyS4Schema, GetLegacyS4PatientViewQuery() )
																		.AppendLine( "FILTEREDPATIENTS                                      " )
																		.AppendLine( "AS (                                                  " )
																		.AppendLine( "		SELECT P.Guid                                 " )
																		.AppendLine( "			,P.PatientId                              " )
																		.AppendLine( "			,P.FirstName AS FirstName                 " )
																		.AppendLine( "			,P.LastName AS LastName                   " )
																		.AppendLine( "			,P.Birthday                               " )
																		.AppendLine( "			,CASE                                     " )
																		.AppendLine( "				WHEN (LEN(ISNULL(P.CardId, '')) > 0)  " )
																		.AppendLine( "					THEN RTRIM(P.CardId)              " )
																		.AppendLine( "				ELSE NULL                             " )
																		.AppendLine( "				END AS CardId                         " )
																		.AppendLine( "			,P.IsCardIdExternal                       " )
																		.AppendLine( "		FROM Patient AS P                             " )
																		.AppendLine( "		)                                             " )
																		.AppendLine( "	,DUPLICATECARDID AS (                             " )
																		.AppendLine( "		SELECT FP.Guid                                " )
																		.AppendLine( "			,FP.PatientId                             " )
																		.AppendLine( "			,FP.FirstName                             " )
																		.AppendLine( "			,FP.LastName                              " )
																		.AppendLine( "			,FP.Birthday                              " )
																		.AppendLine( "			,FP.CardId                                " )
																		.AppendLine( "			,FP.IsCardIdExternal                      " )
																		.AppendLine( "			,COUNT(1) OVER (                          " )
																		.AppendLine( "               PARTITION BY FP.CardId                 " )
																		.AppendLine( "               ) AS AmountFound                       " )
																		.AppendLine( "		FROM FILTEREDPATIENTS FP                      " )
																		.AppendLine( "		WHERE FP.CardId IS NOT NULL                   " )
																		.AppendLine( "		)                                             " )
																		.AppendLine( "	,DUPLICATEFNLNBD AS (                             " )
																		.AppendLine( "		SELECT FP.Guid                                " )
																		.AppendLine( "			,FP.PatientId                             " )
																		.AppendLine( "			,FP.FirstName                             " )
																		.AppendLine( "			,FP.LastName                              " )
																		.AppendLine( "			,FP.Birthday                              " )
																		.AppendLine( "			,FP.CardId                                " )
																		.AppendLine( "			,FP.IsCardIdExternal                      " )
																		.AppendLine( "			,COUNT(1) OVER (                          " )
																		.AppendLine( "				PARTITION BY FP.FirstName             " )
																		.AppendLine( "				,FP.LastName                          " )
																		.AppendLine( "				,FP.Birthday                          " )
																		.AppendLine( "				) AS AmountFound                      " )
																		.AppendLine( "		FROM FILTEREDPATIENTS FP                      " )
																		.AppendLine( "		WHERE FP.CardId IS NULL                       " )
																		.AppendLine( "		)                                             " )
																		.AppendLine( "	,PROJECTION AS (                                  " )
																		.AppendLine( "		SELECT DCID.Guid                              " )
																		.AppendLine( "			,DCID.PatientId                           " )
																		.AppendLine( "			,DCID.FirstName                           " )
																		.AppendLine( "			,DCID.LastName                            " )
																		.AppendLine( "			,DCID.Birthday                            " )
																		.AppendLine( "			,DCID.CardId                              " )
																		.AppendLine( "			,DCID.IsCardIdExternal                    " )
																		.AppendLine( "		FROM DUPLICATECARDID DCID                     " )
																		.AppendLine( "		WHERE DCID.AmountFound > 1                    " )
																		.AppendLine( "		                                              " )
																		.AppendLine( "		UNION                                         " )
																		.AppendLine( "		                                              " )
																		.AppendLine( "		SELECT DUP.Guid                               " )
																		.AppendLine( "			,DUP.PatientId                            " )
																		.AppendLine( "			,DUP.FirstName                            " )
																		.AppendLine( "			,DUP.LastName                             " )
																		.AppendLine( "			,DUP.Birthday                             " )
																		.AppendLine( "			,DUP.CardId                               " )
																		.AppendLine( "			,DUP.IsCardIdExternal                     " )
																		.AppendLine( "		FROM DUPLICATEFNLNBD DUP                      " )
																		.AppendLine( "		WHERE DUP.AmountFound > 1                     " )
																		.AppendLine( "		)                                             " )
																		.AppendLine( "SELECT                                                " )
																		.ConditionallyAppendLine( () => maxAmount.HasValue
																														, $"TOP {maxAmount}" )
																		.AppendLine( "     P.Guid                                           " )
																		.AppendLine( "	,P.PatientId                                      " )
																		.AppendLine( "	,P.FirstName                                      " )
																		.AppendLine( "	,P.LastName                                       " )
																		.AppendLine( "	,P.Birthday                                       " )
																		.AppendLine( "	,P.CardId                                         " )
																		.AppendLine( "	,P.IsCardIdExternal                               " )
																		.AppendLine( "	,Count(1) OVER () AS AmountFound                  " )
																		.AppendLine( "FROM PROJECTION P                                     " );

			// When maxAmount has a value, the TOP clause sits on its own line between SELECT and
			// the column list, which T-SQL accepts because line breaks are whitespace.
			return queryBuilder.ToString();
		}

		/// <summary>
		/// Builds a CTE named PATIENT that gives the legacy table the same column shape as the
		/// current Patient table, so the rest of the query runs unchanged on both schemas. It reads
		/// [SIDEXIS].[dbo].[Patient] by its three-part name.
		/// </summary>
		private static string GetLegacyS4PatientViewQuery()
		{
			// CardId prefers a non-empty InternalCardId, then a non-empty ExternalPatientId, and
			// is otherwise NULL. IsCardIdExternal is 1 whenever ExternalPatientId is non-empty,
			// even if InternalCardId supplied the CardId. For example, an empty InternalCardId
			// with ExternalPatientId 'X7' gives CardId 'X7' and a flag of 1. The trailing '),'
			// lets FILTEREDPATIENTS follow directly as the next CTE in the WITH list.
			return new StringBuilder().AppendLine( "PATIENT                                                             " )
																.AppendLine( "AS (                                                                " )
																.AppendLine( "	SELECT [Guid]                                                   " )
																.AppendLine( "		,[PatientId]                                                " )
																.AppendLine( "		,[FirstName]                                                " )
																.AppendLine( "		,[LastName]                                                 " )
																.AppendLine( "		,[Birthday]                                                 " )
																.AppendLine( "		,CASE                                                       " )
																.AppendLine( "			WHEN (LEN(ISNULL([InternalCardId], '')) > 0)            " )
																.AppendLine( "				THEN [InternalCardId]                               " )
																.AppendLine( "			ELSE CASE                                               " )
																.AppendLine( "					WHEN (LEN(ISNULL([ExternalPatientId], '')) > 0) " )
																.AppendLine( "						THEN [ExternalPatientId]                    " )
																.AppendLine( "					ELSE NULL                                       " )
																.AppendLine( "					END                                             " )
																.AppendLine( "			END AS CardId                                           " )
																.AppendLine( "		,CASE                                                       " )
																.AppendLine( "			WHEN (LEN(ISNULL([ExternalPatientId], '')) > 0)         " )
																.AppendLine( "				THEN cast(1 as bit)                                 " )
																.AppendLine( "			ELSE cast(0 as bit)                                     " )
																.AppendLine( "			END AS IsCardIdExternal                                 " )
																.AppendLine( "	FROM [SIDEXIS].[dbo].[Patient]                                  " )
																.AppendLine( "	),                                                              " )
																.ToString();
		}
	}
}
