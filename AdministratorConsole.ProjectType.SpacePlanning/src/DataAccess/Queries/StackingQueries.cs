/*
 * Builds T-SQL text for space-program stacking views: for each project level, the actual area
 * placed on it, grouped by department, functional area or room type, plus 'Unassigned' variants
 * for requirements that have no LevelId. Every query returns the same columns: Level, RawStack,
 * RequirementTotalArea, Percent and LevelTotalArea, so one reader can consume any of them. The
 * per-level queries need a @ProjectId parameter, and the unassigned ones take no parameters. Each
 * query filters its Requirements CTE to the scenario returned by TOP 1 over active scenarios, or
 * to requirements with no scenario.
 */
namespace AdministratorConsole.ProjectType.SpacePlanning.DataAccess.Queries
{
	/// <summary>
	/// Every query builds RawStack the same way. Each category becomes a CONCAT of
	/// '&lt;&lt;;*;&gt;&gt;', name, area, ratio and colour, with '&lt;&lt;|*|&gt;&gt;' between
	/// fields. FOR XML PATH('') joins these pieces, and reading the result back through .value
	/// returns plain NVARCHAR without XML escaping. STUFF(..., 1, 7, '') then removes the first
	/// seven characters, which are exactly the leading '&lt;&lt;;*;&gt;&gt;'. Two categories give
	/// 'A&lt;&lt;|*|&gt;&gt;1500&lt;&lt;|*|&gt;&gt;0.25&lt;&lt;|*|&gt;&gt;#FF0000&lt;&lt;;*;&gt;&gt;B&lt;&lt;|*|&gt;&gt;...'.
	/// In the per-level queries, a missing colour becomes '#FFFFFF' and a NULL stack becomes the
	/// fixed text 'Unspecified|0.00|0.00|#FFFFFF'.
	/// </summary>
	public static class StackingQueries
    {
		// Actual Space Modes
		public const string STACKING_DEPARTMENTS_ACTUAL = @"
			;WITH Requirements (LevelId, DepartmentId, TotalArea)
			AS 
			(
				SELECT 

						[as].LevelId -- The Actual Space (Level)
						, r.DepartmentId
						, SUM([as].ActualArea) AS Area
				FROM SpaceProgramRequirement r
				INNER JOIN 
				(
						SELECT 
								[as].LevelId
								, [as].RequirementId
								, SUM([as].ActualArea) AS ActualArea 
								FROM SpaceProgramActualSpace [as]
						GROUP BY [as].LevelId, [as].RequirementId
				) [as] ON r.Id = [as].RequirementId
				LEFT JOIN SelvaTia.dbo.SpaceProgramDepartment d ON r.DepartmentId = d.Id
				WHERE r.ScenarioId IN (
							SELECT TOP 1 Id FROM SpaceProgramScenario
							WHERE IsActive = 1
						) OR r.ScenarioId IS NULL
				GROUP BY [as].LevelId, r.DepartmentId
			)
			SELECT  
					ISNULL(l.Name, 'Unspecified') AS [Level]
					, ISNULL(STUFF(
							(SELECT
								CONVERT(NVARCHAR(MAX), CONCAT(
									'<<;*;>>',
									ISNULL(d.Name, 'Unspecified'), '<<|*|>>'
									, SUM(r1.TotalArea), '<<|*|>>'					
									, CAST(CASE 
											WHEN l.NetSquareFeet IN (0, NULL) THEN 1
											ELSE 
												SUM(ISNULL(r1.TotalArea, 0)) /  l.NetSquareFeet 
										END AS DECIMAL(10,2)), '<<|*|>>'
									, ISNULL(d.Color, '#FFFFFF')
									))
							FROM Requirements r1
							LEFT JOIN SelvaTia.dbo.SpaceProgramDepartment d ON r1.DepartmentId = d.Id
							WHERE r1.LevelId = l.Id
							GROUP BY d.Name, d.Color
							FOR XML PATH(''), TYPE).value('.[1]', N'NVARCHAR(MAX)'), 1, 7, ''), 'Unspecified|0.00|0.00|#FFFFFF') AS RawStack
					, SUM([as].TotalArea) AS RequirementTotalArea
					, CAST(
							CASE WHEN l.NetSquareFeet = 0 THEN 1
								ELSE SUM([as].TotalArea) / l.NetSquareFeet
								END AS DECIMAL(10,2) ) AS [Percent]
					, l.NetSquareFeet AS LevelTotalArea
			FROM SelvaTia.dbo.SpaceProgramLevel l
			JOIN (
				SELECT [as].LevelId, SUM([as].TotalArea) AS TotalArea
					FROM 
					(
						SELECT [as].LevelId, SUM([as].ActualArea) AS TotalArea
						FROM SpaceProgramActualSpace [as]
						GROUP BY [as].LevelId, [as].RequirementId
					) [as]
					GROUP BY [as].LevelId
			) [as] ON l.Id = [as].LevelId -- Actual Space
			WHERE l.ProjectId = @ProjectId 
			GROUP BY l.Id, l.Name, l.Ordinal, l.NetSquareFeet
			ORDER BY l.Ordinal DESC
        ";
		/// <summary>
		/// Functional-area version of the per-level stack, grouped by FunctionalAreaId. Each
		/// functional area gets a colour generated during the query. ABS(CHECKSUM(NEWID())) % 135 +
		/// 120 yields a value from 120 to 254. The cast to VARBINARY with CONVERT style 2 produces
		/// hex digits, and RIGHT(..., 2) keeps the last byte, so 200 becomes 'C8'. Three such bytes
		/// form a value like '#C8A0F0'. Because NEWID changes on every execution, a functional
		/// area's colour can differ between calls. The '#FFFFFF' fallback applies only when no
		/// functional area row matched.
		/// </summary>
		public const string STACKING_FUNCTIONALAREAS_ACTUAL = @"			
			DECLARE @r VARCHAR(20)
			SET @r='0123456789ABCDEF';

			;WITH Requirements(LevelId, FunctionalAreaId, TotalArea)
			AS (
				SELECT 
						[as].LevelId
						, r.FunctionalAreaId		
						, SUM([as].ActualArea) AS Area 
				FROM SpaceProgramRequirement r
				INNER JOIN 
				(
						SELECT 
								[as].LevelId
								, [as].RequirementId
								, SUM([as].ActualArea) AS ActualArea 
								FROM SpaceProgramActualSpace [as]
						GROUP BY [as].LevelId, [as].RequirementId
				) [as] ON r.Id = [as].RequirementId
				WHERE r.ScenarioId IN (
					SELECT TOP 1 Id FROM SpaceProgramScenario
					WHERE IsActive = 1
				) OR r.ScenarioId IS NULL
				GROUP BY [as].LevelId, r.FunctionalAreaId
			)
			SELECT  
					ISNULL(l.Name, 'Unspecified') AS [Level]
					, ISNULL(STUFF(
						(SELECT
							CONVERT(NVARCHAR(MAX), CONCAT(
								'<<;*;>>',
								ISNULL(fa.Name, 'Unspecified'), '<<|*|>>'
								, SUM(r1.TotalArea), '<<|*|>>'					
								, CAST(CASE 
										WHEN l.NetSquareFeet IN (0, NULL) THEN 1
										ELSE 
											SUM(ISNULL(r1.TotalArea, 0)) /  l.NetSquareFeet 
									END AS DECIMAL(10,2)), '<<|*|>>'
								, ISNULL(fa.Color, '#FFFFFF')
								))
						FROM Requirements r1
						LEFT JOIN 
						(
							SELECT  
								fa.Id
								, fa.Name
								, CONCAT('#'
										, RIGHT(CONVERT(VARCHAR(100),CAST((ABS(CHECKSUM(NEWID()) % 135) + 120) AS VARBINARY),2),2)
										, RIGHT(CONVERT(VARCHAR(100),CAST((ABS(CHECKSUM(NEWID()) % 135) + 120) AS VARBINARY),2),2)
										, RIGHT(CONVERT(VARCHAR(100),CAST((ABS(CHECKSUM(NEWID()) % 135) + 120) AS VARBINARY),2),2)
								) AS Color
							FROM SelvaTia.dbo.SpaceProgramFunctionalArea fa
						) fa  ON r1.FunctionalAreaId = fa.Id
						WHERE l.Id = r1.LevelId
						GROUP BY fa.Name, fa.Color
						FOR XML PATH(''), TYPE).value('.[1]', N'NVARCHAR(MAX)'), 1, 7, ''), 'Unspecified|0.00|0.00|#FFFFFF') AS RawStack
					, SUM([as].TotalArea) AS RequirementTotalArea
					, CAST(
						CASE WHEN l.NetSquareFeet = 0 THEN 1
							ELSE SUM([as].TotalArea) / l.NetSquareFeet
							END AS DECIMAL(10,2) ) AS [Percent]
						, l.NetSquareFeet  AS LevelTotalArea
			FROM SelvaTia.dbo.SpaceProgramLevel l 
			JOIN (
				SELECT [as].LevelId, SUM([as].TotalArea) AS TotalArea
					FROM 
					(
						SELECT [as].LevelId, SUM([as].ActualArea) AS TotalArea
						FROM SpaceProgramActualSpace [as]
						GROUP BY [as].LevelId, [as].RequirementId
					) [as]
					GROUP BY [as].LevelId
			) [as] ON l.Id = [as].LevelId -- Actual Space
			WHERE l.ProjectId = @ProjectId 
			GROUP BY l.Id, l.Name, l.Ordinal, l.NetSquareFeet
			ORDER BY l.Ordinal DESC
        ";
		public const string STACKING_ROOMTYPES_ACTUAL = @"
			DECLARE @r VARCHAR(20)
			SET @r='0123456789ABCDEF';

			;WITH Requirements (LevelId, RoomTypeId, Area)
			AS (
				SELECT [as].LevelId
				, r.RoomTypeId
				, SUM([as].ActualArea) AS Area 
				FROM SpaceProgramRequirement r
				INNER JOIN 
				(
						SELECT 
								[as].LevelId
								, [as].RequirementId
								, SUM([as].ActualArea) AS ActualArea 
								FROM SpaceProgramActualSpace [as]
						GROUP BY [as].LevelId, [as].RequirementId
				) [as] ON r.Id = [as].RequirementId
				WHERE r.ScenarioId IN (
					SELECT TOP 1 Id FROM SpaceProgramScenario
					WHERE IsActive = 1
				) OR r.ScenarioId IS NULL
				GROUP BY [as].LevelId, r.RoomTypeId
			)
			SELECT  
					ISNULL(l.Name, 'Unspecified') AS [Level]
					, ISNULL(STUFF(
						(SELECT
							CONVERT(NVARCHAR(MAX), CONCAT(
								'<<;*;>>',
								ISNULL(rt.Name, 'Unspecified'), '<<|*|>>'
								, SUM(r1.Area), '<<|*|>>'					
								, CAST(CASE 
										WHEN l.NetSquareFeet IN (0, NULL) THEN 1
										ELSE 
											SUM(ISNULL(r1.Area, 0)) /  l.NetSquareFeet 
									END AS DECIMAL(10,2)), '<<|*|>>'
								, ISNULL(rt.Color, '#FFFFFF')
								))
						FROM Requirements r1
						LEFT JOIN 
						(
							SELECT  
								rt.Id
								, rt.Name
								, CONCAT('#'
										, RIGHT(CONVERT(VARCHAR(100),CAST((ABS(CHECKSUM(NEWID()) % 135) + 120) AS VARBINARY),2),2)
										, RIGHT(CONVERT(VARCHAR(100),CAST((ABS(CHECKSUM(NEWID()) % 135) + 120) AS VARBINARY),2),2)
										, RIGHT(CONVERT(VARCHAR(100),CAST((ABS(CHECKSUM(NEWID()) % 135) + 120) AS VARBINARY),2),2)
								) AS Color

							FROM SelvaTia.dbo.SpaceProgramRoomType rt
						) rt  ON r1.RoomTypeId = rt.Id
						WHERE l.Id = r1.LevelId
						GROUP BY rt.Name, rt.Color
						FOR XML PATH(''), TYPE).value('.[1]', N'NVARCHAR(MAX)'), 1, 7, ''), 'Unspecified|0.00|0.00|#FFFFFF') AS RawStack
					, SUM([as].TotalArea) AS RequirementTotalArea
					, CAST(
						CASE WHEN l.NetSquareFeet = 0 THEN 1
							ELSE SUM([as].TotalArea) / l.NetSquareFeet
							END AS DECIMAL(10,2) ) AS [Percent]
					, l.NetSquareFeet AS LevelTotalArea
			FROM SelvaTia.dbo.SpaceProgramLevel l 
			JOIN (
				SELECT [as].LevelId, SUM([as].TotalArea) AS TotalArea
					FROM 
					(
						SELECT [as].LevelId, SUM([as].ActualArea) AS TotalArea
						FROM SpaceProgramActualSpace [as]
						GROUP BY [as].LevelId, [as].RequirementId
					) [as]
					GROUP BY [as].LevelId
			) [as] ON l.Id = [as].LevelId -- Actual Space
			WHERE l.ProjectId = @ProjectId 
			GROUP BY l.Id, l.Name, l.Ordinal, l.NetSquareFeet
			ORDER BY l.Ordinal DESC
		";



		// Unassigned

		public const string STACKING_UNASSIGNED_DEPARTMENTS_ACTUAL = @"
			;WITH Requirements(DepartmentId, ActualArea, DepartmentTotalArea)
			AS (
			SELECT  
						r.DepartmentId
						, SUM(ISNULL(a.ActualArea, 0)) AS ActualArea
						, d.DepartmentTotalArea 
				FROM SpaceProgramRequirement r
				INNER JOIN SpaceProgramActualSpace a ON r.Id = a.RequirementId
				INNER JOIN 
				(	
					SELECT
						d.Id
						, d.Name
						, d.Color
						, SUM(a.ActualArea) AS DepartmentTotalArea
					FROM SelvaTia.dbo.SpaceProgramDepartment d
					INNER JOIN SpaceProgramRequirement r ON d.Id = r.DepartmentId
					INNER JOIN SpaceProgramActualSpace a ON r.Id = a.RequirementId
					WHERE r.LevelId IS NULL
					GROUP BY d.Id, d.Name, d.Color
				) d ON r.DepartmentId = d.Id
				WHERE  r.ScenarioId IN (
					SELECT TOP 1 Id FROM SpaceProgramScenario
					WHERE IsActive = 1
				) OR r.ScenarioId IS NULL
				GROUP BY r.DepartmentId, d.DepartmentTotalArea

			)

			SELECT 

					'Unassigned' AS [Level]
					, STUFF((
							SELECT CONCAT('<<;*;>>' 
								, d.Name, '<<|*|>>'
								, ISNULL(r.DepartmentTotalArea, 0), '<<|*|>>'
								, r.DepartmentTotalArea / CASE WHEN ISNULL(r2.RequirementTotalArea,0) = 0 THEN 1 ELSE r2.RequirementTotalArea END, '<<|*|>>'
								, ISNULL(d.Color, '#FFFFFF'))
							FROM Requirements r
							LEFT JOIN SelvaTia.dbo.SpaceProgramDepartment d ON r.DepartmentId = d.Id
							WHERE r.DepartmentId = r1.DepartmentId
							FOR XML PATH(''), TYPE).value('.[1]', N'NVARCHAR(MAX)'), 1, 7, '') AS RawStack		
					, SUM(r1.DepartmentTotalArea) AS RequirementTotalArea
					, SUM(r1.DepartmentTotalArea) / CASE WHEN ISNULL(r2.RequirementTotalArea,0) = 0 THEN 1 ELSE r2.RequirementTotalArea END AS [Percent]
					, r2.RequirementTotalArea AS LevelTotalArea
			FROM Requirements r1
			INNER JOIN (
				SELECT 
						r.LevelId
						, SUM(r.Area * r.NoRooms) AS RequirementTotalArea
				FROM SpaceProgramRequirement r
				WHERE r.LevelId IS NULL
				GROUP BY r.LevelId
			) r2 ON ISNULL(r2.LevelId, 1) = 1
			GROUP BY r1.DepartmentId, r2.RequirementTotalArea
		";

		/// <summary>
		/// Unassigned functional areas. The CTE pairs each functional area's actual area, summed
		/// over the selected scenario's requirements, with FunctionalAreaTotalArea, the actual area
		/// of that area's requirements with no LevelId. It also attaches a random colour built as
		/// in the per-level queries. The outer query emits one 'Unassigned' row per functional
		/// area, and each RawStack holds a single item. Its ratio divides FunctionalAreaTotalArea
		/// by the planned area of all level-less requirements, SUM(Area * NoRooms), using 1 when
		/// that sum is 0 or NULL. For example, 600 actual against 2400 planned gives 0.25. No
		/// DECIMAL cast or ORDER BY is applied.
		/// </summary>
		public const string STACKING_UNASSIGNED_FUNCTIONALAREAS_ACTUAL = @"
			;WITH Requirements(FunctionalAreaId, FunctionalArea, ActualArea, FunctionalAreaTotalArea, Color)
			AS (
			SELECT  
						r.FunctionalAreaId
						, f.Name AS FunctionalArea
						, r.ActualArea
						, f.FunctionalAreaTotalArea 
						, f.Color
				FROM (
					SELECT 
						r.FunctionalAreaId 
						, SUM(ISNULL(a.ActualArea, 0)) AS ActualArea
					FROM SpaceProgramRequirement r
					INNER JOIN SpaceProgramActualSpace a ON r.Id = a.RequirementId
					WHERE  r.ScenarioId IN (
						SELECT TOP 1 Id FROM SpaceProgramScenario
						WHERE IsActive = 1
					) OR r.ScenarioId IS NULL

					GROUP BY r.FunctionalAreaId
				) r

				JOIN 
				(	
					SELECT
						f.Id
						, f.Name
						, CONCAT('#'
								, RIGHT(CONVERT(VARCHAR(100),CAST((ABS(CHECKSUM(NEWID()) % 135) + 120) AS VARBINARY),2),2)
								, RIGHT(CONVERT(VARCHAR(100),CAST((ABS(CHECKSUM(NEWID()) % 135) + 120) AS VARBINARY),2),2)
								, RIGHT(CONVERT(VARCHAR(100),CAST((ABS(CHECKSUM(NEWID()) % 135) + 120) AS VARBINARY),2),2)
						) AS Color
						, SUM(a.ActualArea) AS FunctionalAreaTotalArea
					FROM SelvaTia.dbo.SpaceProgramFunctionalArea f
					INNER JOIN SpaceProgramRequirement r ON f.Id = r.FunctionalAreaId
					INNER JOIN SpaceProgramActualSpace a ON r.Id = a.RequirementId
					WHERE r.LevelId IS NULL
					GROUP BY f.Id, f.Name
				) f ON r.FunctionalAreaId = f.Id

				GROUP BY r.FunctionalAreaId, f.Name, r.ActualArea, f.FunctionalAreaTotalArea, f.Color
			)

			SELECT 

					'Unassigned' AS [Level]
					, STUFF((
							SELECT CONCAT('<<;*;>>' 
								, r.FunctionalArea, '<<|*|>>'
								, ISNULL(r.FunctionalAreaTotalArea, 0), '<<|*|>>'
								, r.FunctionalAreaTotalArea / CASE WHEN ISNULL(r2.RequirementTotalArea,0) = 0 THEN 1 ELSE r2.RequirementTotalArea END, '<<|*|>>'
								, ISNULL(r.Color, '#FFFFFF'))
							FROM Requirements r
							WHERE r.FunctionalAreaId = r1.FunctionalAreaId
							FOR XML PATH(''), TYPE).value('.[1]', N'NVARCHAR(MAX)'), 1, 7, '') AS RawStack		
					, SUM(r1.FunctionalAreaTotalArea) AS RequirementTotalArea
					, SUM(r1.FunctionalAreaTotalArea) / CASE WHEN ISNULL(r2.RequirementTotalArea,0) = 0 THEN 1 ELSE r2.RequirementTotalArea END AS [Percent]
					, r2.RequirementTotalArea AS LevelTotalArea
			FROM Requirements r1
			INNER JOIN (
				SELECT 
						r.LevelId
						, SUM(r.Area * r.NoRooms) AS RequirementTotalArea
				FROM SpaceProgramRequirement r
				WHERE r.LevelId IS NULL
				GROUP BY r.LevelId
			) r2 ON ISNULL(r2.LevelId, 1) = 1
			GROUP BY r1.FunctionalAreaId, r2.RequirementTotalArea
		";

		/// <summary>
		/// Room-type version of the unassigned query; names are trimmed with LTRIM(RTRIM) before
		/// use. The r2 subquery groups requirements with a NULL LevelId by LevelId, which produces
		/// at most one row, keyed by NULL. ISNULL(r2.LevelId, 1) = 1 lets that single row join
		/// every room-type row. If every requirement has a level, r2 is empty and the inner join
		/// returns no rows. A room type appears only when it has actual space on level-less
		/// requirements, because both joins inside the CTE are inner.
		/// </summary>
		public const string STACKING_UNASSIGNED_ROOMTYPES_ACTUAL = @"
			;WITH Requirements(RoomTypeId, RoomType, ActualArea, RoomTypeTotalArea, Color)
			AS (
			SELECT  
						r.RoomTypeId
						, rt.Name AS RoomType
						, r.ActualArea
						, rt.RoomTypeTotalArea 
						, rt.Color
				FROM (
					SELECT 
						r.RoomTypeId 
						, SUM(ISNULL(a.ActualArea, 0)) AS ActualArea
					FROM SpaceProgramRequirement r
					INNER JOIN SpaceProgramActualSpace a ON r.Id = a.RequirementId
					WHERE  r.ScenarioId IN (
						SELECT TOP 1 Id FROM SpaceProgramScenario
						WHERE IsActive = 1
					) OR r.ScenarioId IS NULL

					GROUP BY r.RoomTypeId
				) r

				JOIN 
				(	
					SELECT
						rt.Id
						, LTRIM(RTRIM(rt.Name)) AS Name
						, CONCAT('#'
								, RIGHT(CONVERT(VARCHAR(100),CAST((ABS(CHECKSUM(NEWID()) % 135) + 120) AS VARBINARY),2),2)
								, RIGHT(CONVERT(VARCHAR(100),CAST((ABS(CHECKSUM(NEWID()) % 135) + 120) AS VARBINARY),2),2)
								, RIGHT(CONVERT(VARCHAR(100),CAST((ABS(CHECKSUM(NEWID()) % 135) + 120) AS VARBINARY),2),2)
						) AS Color
						, SUM(a.ActualArea) AS RoomTypeTotalArea
					FROM SelvaTia.dbo.SpaceProgramRoomType rt
					INNER JOIN SpaceProgramRequirement r ON rt.Id = r.RoomTypeId
					INNER JOIN SpaceProgramActualSpace a ON r.Id = a.RequirementId
					WHERE r.LevelId IS NULL
					GROUP BY rt.Id, rt.Name
				) rt ON r.RoomTypeId = rt.Id

				GROUP BY r.RoomTypeId, rt.Name, r.ActualArea, rt.RoomTypeTotalArea, rt.Color

			)

			SELECT 

					'Unassigned' AS [Level]
					, STUFF((
							SELECT CONCAT('<<;*;>>' 
								, r.RoomType, '<<|*|>>'
								, ISNULL(r.RoomTypeTotalArea, 0), '<<|*|>>'
								, r.RoomTypeTotalArea / CASE WHEN ISNULL(r2.RequirementTotalArea,0) = 0 THEN 1 ELSE r2.RequirementTotalArea END, '<<|*|>>'
								, ISNULL(r.Color, '#FFFFFF'))
							FROM Requirements r
							WHERE r.RoomTypeId = r1.RoomTypeId
							FOR XML PATH(''), TYPE).value('.[1]', N'NVARCHAR(MAX)'), 1, 7, '') AS RawStack		
					, SUM(r1.RoomTypeTotalArea) AS RequirementTotalArea
					, SUM(r1.RoomTypeTotalArea) / CASE WHEN ISNULL(r2.RequirementTotalArea,0) = 0 THEN 1 ELSE r2.RequirementTotalArea END AS [Percent]
					, r2.RequirementTotalArea AS LevelTotalArea
			FROM Requirements r1
			INNER JOIN (
				SELECT 
						r.LevelId
						, SUM(r.Area * r.NoRooms) AS RequirementTotalArea
				FROM SpaceProgramRequirement r
				WHERE r.LevelId IS NULL
				GROUP BY r.LevelId
			) r2 ON ISNULL(r2.LevelId, 1) = 1


			GROUP BY r1.RoomTypeId, r2.RequirementTotalArea
		";
	}
}
