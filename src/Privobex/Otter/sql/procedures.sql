-- Otter stored procedures for MariaDB 10.11, in their plainest working form.
-- Parameter names are those ArgFactory (src/Data) sends, without the "@".
-- Output parameters are INOUT; table-valued parameters arrive as a JSON array of objects
-- (one property per column, bytes in base64); xml arrives as text. A procedure that returns
-- several row shapes returns several result sets, in the order DB.Outputs reads them.
-- Columns are always qualified by a table alias: an unqualified name is the parameter.
-- Run after schema.sql (see create-database.sh).

DELIMITER $$

-- ---------------------------------------------------------------- configuration

CREATE PROCEDURE Configuration_GetValues()
BEGIN
    SELECT c.Key_Name, c.Value_Text FROM Configuration c ORDER BY c.Key_Name;
END$$

CREATE PROCEDURE Configuration_GetValue(IN Key_Name VARCHAR(255))
BEGIN
    SELECT c.Key_Name, c.Value_Text FROM Configuration c WHERE c.Key_Name = Key_Name;
END$$

CREATE PROCEDURE Configuration_SetValue(IN Key_Name VARCHAR(255), IN Value_Text LONGTEXT)
BEGIN
    IF EXISTS (SELECT 1 FROM Configuration c WHERE c.Key_Name = Key_Name) THEN
        UPDATE Configuration c SET c.Value_Text = Value_Text WHERE c.Key_Name = Key_Name;
    ELSE
        INSERT INTO Configuration (Key_Name, Value_Text) VALUES (Key_Name, Value_Text);
    END IF;
END$$

-- Returns the stored value; stores the given one first when the key is absent.
CREATE PROCEDURE Configuration_GetOrAddValue(IN Key_Name VARCHAR(255), INOUT Value_Text LONGTEXT)
BEGIN
    IF EXISTS (SELECT 1 FROM Configuration c WHERE c.Key_Name = Key_Name) THEN
        SELECT c.Value_Text INTO Value_Text FROM Configuration c WHERE c.Key_Name = Key_Name;
    ELSE
        INSERT INTO Configuration (Key_Name, Value_Text) VALUES (Key_Name, Value_Text);
    END IF;
END$$

CREATE PROCEDURE UserConfiguration_GetUserConfiguration(IN User_Name VARCHAR(255))
BEGIN
    SELECT u.User_Name, u.Key_Name, u.Value_Text FROM UserConfiguration u WHERE u.User_Name = User_Name ORDER BY u.Key_Name;
END$$

-- A null value removes the key.
CREATE PROCEDURE UserConfiguration_SetValue(IN User_Name VARCHAR(255), IN Key_Name VARCHAR(255), INOUT Value_Text LONGTEXT)
BEGIN
    IF Value_Text IS NULL THEN
        DELETE u FROM UserConfiguration u WHERE u.User_Name = User_Name AND u.Key_Name = Key_Name;
    ELSEIF EXISTS (SELECT 1 FROM UserConfiguration u WHERE u.User_Name = User_Name AND u.Key_Name = Key_Name) THEN
        UPDATE UserConfiguration u SET u.Value_Text = Value_Text WHERE u.User_Name = User_Name AND u.Key_Name = Key_Name;
    ELSE
        INSERT INTO UserConfiguration (User_Name, Key_Name, Value_Text) VALUES (User_Name, Key_Name, Value_Text);
    END IF;
END$$

-- ---------------------------------------------------------------- users, groups, directories

CREATE PROCEDURE UserDirectories_GetDirectories()
BEGIN
    SELECT d.UserDirectory_Id, d.UserDirectory_Name, d.UserDirectory_Configuration FROM UserDirectories d ORDER BY d.UserDirectory_Id;
END$$

CREATE PROCEDURE UserDirectories_CreateOrUpdateDirectory(IN UserDirectory_Name VARCHAR(255), IN UserDirectory_Configuration LONGTEXT, INOUT UserDirectory_Id INT)
BEGIN
    IF UserDirectory_Id IS NULL THEN
        INSERT INTO UserDirectories (UserDirectory_Name, UserDirectory_Configuration) VALUES (UserDirectory_Name, UserDirectory_Configuration);
        SET UserDirectory_Id = LAST_INSERT_ID();
    ELSE
        UPDATE UserDirectories d
           SET d.UserDirectory_Name = UserDirectory_Name, d.UserDirectory_Configuration = UserDirectory_Configuration
         WHERE d.UserDirectory_Id = UserDirectory_Id;
        IF ROW_COUNT() = 0 AND NOT EXISTS (SELECT 1 FROM UserDirectories d WHERE d.UserDirectory_Id = UserDirectory_Id) THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'User directory not found.';
        END IF;
    END IF;
END$$

CREATE PROCEDURE Users_GetUser(IN User_Name VARCHAR(255))
BEGIN
    SELECT u.User_Name, u.Display_Name, u.Email_Address, u.Password_Bytes, u.Salt_Bytes, u.ChangePasswordOnLogin_Indicator
      FROM Users u WHERE u.User_Name = User_Name;
    SELECT ug.User_Name, ug.Group_Name FROM UserGroups ug WHERE ug.User_Name = User_Name ORDER BY ug.Group_Name;
END$$

CREATE PROCEDURE Users_GetUsers()
BEGIN
    SELECT u.User_Name, u.Display_Name, u.Email_Address, u.Password_Bytes, u.Salt_Bytes, u.ChangePasswordOnLogin_Indicator
      FROM Users u ORDER BY u.User_Name;
    SELECT ug.User_Name, ug.Group_Name FROM UserGroups ug ORDER BY ug.User_Name, ug.Group_Name;
END$$

CREATE PROCEDURE Users_GetGroups()
BEGIN
    SELECT g.Group_Name FROM `Groups` g ORDER BY g.Group_Name;
END$$

-- Groups_Xml lists the user's groups as <Groups><Group Name="..."/></Groups> (or <Group>name</Group>);
-- null leaves the memberships alone. Groups not yet known are added.
CREATE PROCEDURE Users_CreateOrUpdateUser(IN User_Name VARCHAR(255), IN Display_Name VARCHAR(255), IN Email_Address VARCHAR(255), IN Groups_Xml LONGTEXT, IN ChangePasswordOnLogin_Indicator CHAR(1))
BEGIN
    DECLARE i INT DEFAULT 1;
    DECLARE n INT;
    DECLARE g VARCHAR(255);
    IF EXISTS (SELECT 1 FROM Users u WHERE u.User_Name = User_Name) THEN
        UPDATE Users u
           SET u.Display_Name = Display_Name, u.Email_Address = Email_Address,
               u.ChangePasswordOnLogin_Indicator = COALESCE(ChangePasswordOnLogin_Indicator, u.ChangePasswordOnLogin_Indicator)
         WHERE u.User_Name = User_Name;
    ELSE
        INSERT INTO Users (User_Name, Display_Name, Email_Address, ChangePasswordOnLogin_Indicator)
        VALUES (User_Name, Display_Name, Email_Address, COALESCE(ChangePasswordOnLogin_Indicator, 'N'));
    END IF;
    IF Groups_Xml IS NOT NULL THEN
        DELETE ug FROM UserGroups ug WHERE ug.User_Name = User_Name;
        SET n = CAST(ExtractValue(Groups_Xml, 'count(//Group)') AS INT);
        WHILE i <= n DO
            SET g = COALESCE(NULLIF(ExtractValue(Groups_Xml, '//Group[$i]/@Name'), ''), ExtractValue(Groups_Xml, '//Group[$i]'));
            INSERT IGNORE INTO `Groups` (Group_Name) VALUES (g);
            INSERT IGNORE INTO UserGroups (User_Name, Group_Name) VALUES (User_Name, g);
            SET i = i + 1;
        END WHILE;
    END IF;
END$$

-- Users_Xml lists the members as <Users><User Name="..."/></Users> (or <User>name</User>);
-- null leaves the members alone. Only known users become members.
CREATE PROCEDURE Users_CreateOrUpdateGroup(IN Group_Name VARCHAR(255), IN Users_Xml LONGTEXT)
BEGIN
    DECLARE i INT DEFAULT 1;
    DECLARE n INT;
    DECLARE u VARCHAR(255);
    INSERT IGNORE INTO `Groups` (Group_Name) VALUES (Group_Name);
    IF Users_Xml IS NOT NULL THEN
        DELETE ug FROM UserGroups ug WHERE ug.Group_Name = Group_Name;
        SET n = CAST(ExtractValue(Users_Xml, 'count(//User)') AS INT);
        WHILE i <= n DO
            SET u = COALESCE(NULLIF(ExtractValue(Users_Xml, '//User[$i]/@Name'), ''), ExtractValue(Users_Xml, '//User[$i]'));
            INSERT IGNORE INTO UserGroups (User_Name, Group_Name) SELECT us.User_Name, Group_Name FROM Users us WHERE us.User_Name = u;
            SET i = i + 1;
        END WHILE;
    END IF;
END$$

CREATE PROCEDURE Users_SetPassword(IN User_Name VARCHAR(255), IN Password_Bytes VARBINARY(64), IN Salt_Bytes VARBINARY(64), IN ClearChangePasswordOnLogin_Indicator CHAR(1))
BEGIN
    UPDATE Users u
       SET u.Password_Bytes = Password_Bytes, u.Salt_Bytes = Salt_Bytes,
           u.ChangePasswordOnLogin_Indicator = IF(ClearChangePasswordOnLogin_Indicator = 'Y', 'N', u.ChangePasswordOnLogin_Indicator)
     WHERE u.User_Name = User_Name;
    IF ROW_COUNT() = 0 AND NOT EXISTS (SELECT 1 FROM Users u WHERE u.User_Name = User_Name) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'User not found.';
    END IF;
END$$

CREATE PROCEDURE Users_DeleteUser(IN User_Name VARCHAR(255))
BEGIN
    DELETE u FROM Users u WHERE u.User_Name = User_Name;
END$$

CREATE PROCEDURE Users_DeleteGroup(IN Group_Name VARCHAR(255))
BEGIN
    DELETE g FROM `Groups` g WHERE g.Group_Name = Group_Name;
END$$

-- ---------------------------------------------------------------- security

CREATE PROCEDURE Security_GetTasks()
BEGIN
    SELECT t.Task_Id, t.Task_Name, t.Task_Description, t.EnvironmentScopable_Indicator FROM Tasks t ORDER BY t.Task_Id;
END$$

CREATE PROCEDURE Security_GetRoles(IN IncludeAnonymous_Indicator CHAR(1))
BEGIN
    SELECT r.Role_Id, r.Role_Name, r.Role_Description, r.Anonymous_Indicator
      FROM Roles r
     WHERE r.Anonymous_Indicator = 'N' OR IncludeAnonymous_Indicator = 'Y'
     ORDER BY r.Role_Name;
    SELECT rt.Role_Id, rt.Task_Id, rt.Task_Name
      FROM RoleTasks_Extended rt
      JOIN Roles r ON r.Role_Id = rt.Role_Id
     WHERE r.Anonymous_Indicator = 'N' OR IncludeAnonymous_Indicator = 'Y';
END$$

CREATE PROCEDURE Security_GetRole(IN Role_Id INT)
BEGIN
    SELECT r.Role_Id, r.Role_Name, r.Role_Description, r.Anonymous_Indicator FROM Roles r WHERE r.Role_Id = Role_Id;
    SELECT rt.Role_Id, rt.Task_Id, rt.Task_Name FROM RoleTasks_Extended rt WHERE rt.Role_Id = Role_Id;
END$$

-- Tasks_Csv holds the role's task ids; null leaves them alone.
CREATE PROCEDURE Security_CreateOrUpdateRole(INOUT Role_Id INT, IN Role_Name VARCHAR(255), IN Role_Description VARCHAR(1000), IN Tasks_Csv TEXT)
BEGIN
    IF Role_Id IS NULL THEN
        INSERT INTO Roles (Role_Name, Role_Description) VALUES (Role_Name, Role_Description);
        SET Role_Id = LAST_INSERT_ID();
    ELSE
        IF NOT EXISTS (SELECT 1 FROM Roles r WHERE r.Role_Id = Role_Id) THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Role not found.';
        END IF;
        UPDATE Roles r SET r.Role_Name = Role_Name, r.Role_Description = Role_Description WHERE r.Role_Id = Role_Id;
    END IF;
    IF Tasks_Csv IS NOT NULL THEN
        DELETE rt FROM RoleTasks rt WHERE rt.Role_Id = Role_Id;
        INSERT INTO RoleTasks (Role_Id, Task_Id)
        SELECT Role_Id, t.Task_Id FROM Tasks t WHERE FIND_IN_SET(t.Task_Id, REPLACE(Tasks_Csv, ' ', '')) > 0;
    END IF;
END$$

CREATE PROCEDURE Security_DeleteRole(IN Role_Id INT)
BEGIN
    DELETE r FROM Roles r WHERE r.Role_Id = Role_Id;
END$$

CREATE PROCEDURE Security_AddPrivilege(INOUT Privilege_Id INT, IN UserDirectory_Id INT, IN Principal_Name VARCHAR(255), IN PrincipalType_Code VARCHAR(10), IN Role_Id INT, IN Environment_Id INT, IN PrivilegeType_Code VARCHAR(10))
BEGIN
    INSERT INTO Privileges (UserDirectory_Id, Principal_Name, PrincipalType_Code, Role_Id, Environment_Id, PrivilegeType_Code)
    VALUES (UserDirectory_Id, Principal_Name, PrincipalType_Code, Role_Id, Environment_Id, PrivilegeType_Code);
    SET Privilege_Id = LAST_INSERT_ID();
END$$

CREATE PROCEDURE Security_RemovePrivilege(IN Privilege_Id INT)
BEGIN
    DELETE p FROM Privileges p WHERE p.Privilege_Id = Privilege_Id;
END$$

CREATE PROCEDURE Security_GetPrivileges(IN UserDirectory_Id INT, IN PrincipalType_Code VARCHAR(10))
BEGIN
    SELECT p.* FROM Privileges_Extended p
     WHERE (UserDirectory_Id IS NULL OR p.UserDirectory_Id = UserDirectory_Id OR p.UserDirectory_Id IS NULL)
       AND (PrincipalType_Code IS NULL OR p.PrincipalType_Code = PrincipalType_Code)
     ORDER BY p.Privilege_Id;
END$$

-- ---------------------------------------------------------------- environments

CREATE PROCEDURE Environments_GetEnvironments()
BEGIN
    SELECT e.* FROM Environments_Extended e ORDER BY e.Environment_Name;
END$$

CREATE PROCEDURE Environments_GetEnvironment(IN Environment_Id INT, IN Environment_Name VARCHAR(255))
BEGIN
    SELECT e.* FROM Environments_Extended e
     WHERE e.Environment_Id = Environment_Id OR (Environment_Id IS NULL AND e.Environment_Name = Environment_Name);
END$$

-- ServerIds_Csv, when given, replaces the environment's servers.
CREATE PROCEDURE Environments_CreateOrUpdateEnvironment(IN Environment_Name VARCHAR(255), IN ServerIds_Csv TEXT, IN Parent_Environment_Id INT, INOUT Environment_Id INT)
BEGIN
    IF Environment_Id IS NULL THEN
        INSERT INTO Environments (Environment_Name, Parent_Environment_Id) VALUES (Environment_Name, Parent_Environment_Id);
        SET Environment_Id = LAST_INSERT_ID();
    ELSE
        IF NOT EXISTS (SELECT 1 FROM Environments e WHERE e.Environment_Id = Environment_Id) THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Environment not found.';
        END IF;
        UPDATE Environments e SET e.Environment_Name = Environment_Name, e.Parent_Environment_Id = Parent_Environment_Id
         WHERE e.Environment_Id = Environment_Id;
    END IF;
    IF ServerIds_Csv IS NOT NULL THEN
        DELETE es FROM EnvironmentServers es WHERE es.Environment_Id = Environment_Id;
        INSERT INTO EnvironmentServers (Environment_Id, Server_Id)
        SELECT Environment_Id, s.Server_Id FROM Servers s WHERE FIND_IN_SET(s.Server_Id, REPLACE(ServerIds_Csv, ' ', '')) > 0;
    END IF;
END$$

-- Child environments are moved up to the deleted one's parent.
CREATE PROCEDURE Environments_DeleteEnvironment(IN Environment_Id INT)
BEGIN
    UPDATE Environments c
      JOIN Environments e ON e.Environment_Id = c.Parent_Environment_Id
       SET c.Parent_Environment_Id = e.Parent_Environment_Id
     WHERE e.Environment_Id = Environment_Id;
    DELETE e FROM Environments e WHERE e.Environment_Id = Environment_Id;
END$$

CREATE PROCEDURE EnvironmentServers_GetEnvironmentServers()
BEGIN
    SELECT es.* FROM EnvironmentServers_Extended es;
END$$

-- ---------------------------------------------------------------- server roles

CREATE PROCEDURE ServerRoles_GetServerRolesSlim()
BEGIN
    SELECT r.ServerRole_Id, r.ServerRole_Name, r.Raft_Id, r.CollectOperations_Csv FROM ServerRoles r ORDER BY r.ServerRole_Name;
END$$

CREATE PROCEDURE ServerRoles_GetServerRoles()
BEGIN
    SELECT r.* FROM ServerRoles_Extended r ORDER BY r.ServerRole_Name;
END$$

CREATE PROCEDURE ServerRoles_GetServerRole(IN ServerRole_Id INT, IN ServerRole_Name VARCHAR(255))
BEGIN
    SELECT r.* FROM ServerRoles_Extended r
     WHERE r.ServerRole_Id = ServerRole_Id OR (ServerRole_Id IS NULL AND r.ServerRole_Name = ServerRole_Name);
END$$

-- All dependencies when ServerRole_Id is null.
CREATE PROCEDURE ServerRoles_GetServerRoleDependencies(IN ServerRole_Id INT)
BEGIN
    SELECT d.* FROM ServerRoleDependencies_Extended d
     WHERE ServerRole_Id IS NULL OR d.ServerRole_Id = ServerRole_Id;
END$$

CREATE PROCEDURE ServerRoles_GetAllServerRoleServers()
BEGIN
    SELECT srs.ServerRole_Id, srs.Server_Id FROM ServerRoleServers srs;
END$$

-- Each csv, when given, replaces that list.
CREATE PROCEDURE ServerRoles_CreateOrUpdateServerRole(IN ServerRole_Name VARCHAR(255), IN Description_Text LONGTEXT, IN Raft_Id INT, IN ServerIds_Csv TEXT, IN DependsOnServerRoleIds_Csv TEXT, IN CollectOperations_Csv TEXT, INOUT ServerRole_Id INT)
BEGIN
    IF ServerRole_Id IS NULL THEN
        INSERT INTO ServerRoles (ServerRole_Name, Description_Text, Raft_Id, CollectOperations_Csv)
        VALUES (ServerRole_Name, Description_Text, Raft_Id, CollectOperations_Csv);
        SET ServerRole_Id = LAST_INSERT_ID();
    ELSE
        IF NOT EXISTS (SELECT 1 FROM ServerRoles r WHERE r.ServerRole_Id = ServerRole_Id) THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Server role not found.';
        END IF;
        UPDATE ServerRoles r
           SET r.ServerRole_Name = ServerRole_Name, r.Description_Text = Description_Text, r.Raft_Id = Raft_Id,
               r.CollectOperations_Csv = COALESCE(CollectOperations_Csv, r.CollectOperations_Csv)
         WHERE r.ServerRole_Id = ServerRole_Id;
    END IF;
    IF ServerIds_Csv IS NOT NULL THEN
        DELETE srs FROM ServerRoleServers srs WHERE srs.ServerRole_Id = ServerRole_Id;
        INSERT INTO ServerRoleServers (ServerRole_Id, Server_Id)
        SELECT ServerRole_Id, s.Server_Id FROM Servers s WHERE FIND_IN_SET(s.Server_Id, REPLACE(ServerIds_Csv, ' ', '')) > 0;
    END IF;
    IF DependsOnServerRoleIds_Csv IS NOT NULL THEN
        DELETE d FROM ServerRoleDependencies d WHERE d.ServerRole_Id = ServerRole_Id;
        INSERT INTO ServerRoleDependencies (ServerRole_Id, DependsOn_ServerRole_Id)
        SELECT ServerRole_Id, r.ServerRole_Id FROM ServerRoles r
         WHERE FIND_IN_SET(r.ServerRole_Id, REPLACE(DependsOnServerRoleIds_Csv, ' ', '')) > 0 AND r.ServerRole_Id <> ServerRole_Id;
    END IF;
END$$

CREATE PROCEDURE ServerRoles_DeleteServerRole(IN ServerRole_Id INT)
BEGIN
    DELETE r FROM ServerRoles r WHERE r.ServerRole_Id = ServerRole_Id;
END$$

-- ---------------------------------------------------------------- servers

CREATE PROCEDURE Servers_GetServers(IN IncludeInactive_Indicator CHAR(1))
BEGIN
    SELECT s.* FROM Servers_Extended s
     WHERE s.Active_Indicator = 'Y' OR IncludeInactive_Indicator = 'Y'
     ORDER BY s.Server_Name;
END$$

CREATE PROCEDURE Servers_GetServersSlim(IN IncludeInactive_Indicator CHAR(1))
BEGIN
    SELECT s.Server_Id, s.Server_Name, s.Agent_Configuration, s.Agent_Version, s.Active_Indicator, s.ServerStatus_Code
      FROM Servers s
     WHERE s.Active_Indicator = 'Y' OR IncludeInactive_Indicator = 'Y'
     ORDER BY s.Server_Name;
END$$

CREATE PROCEDURE Servers_GetServerSlim(IN Server_Id INT, IN Server_Name VARCHAR(255))
BEGIN
    SELECT s.Server_Id, s.Server_Name, s.Agent_Configuration, s.Agent_Version, s.Active_Indicator, s.ServerStatus_Code
      FROM Servers s
     WHERE s.Server_Id = Server_Id OR (Server_Id IS NULL AND s.Server_Name = Server_Name);
END$$

CREATE PROCEDURE Servers_GetServersByRoleName(IN ServerRole_Name VARCHAR(255))
BEGIN
    SELECT s.* FROM Servers_Extended s
      JOIN ServerRoleServers srs ON srs.Server_Id = s.Server_Id
      JOIN ServerRoles r ON r.ServerRole_Id = srs.ServerRole_Id
     WHERE r.ServerRole_Name = ServerRole_Name
     ORDER BY s.Server_Name;
END$$

-- The server, its collected configuration, its environments and its roles.
CREATE PROCEDURE Servers_GetServer(IN Server_Id INT, IN Server_Name VARCHAR(255))
BEGIN
    DECLARE id INT;
    SELECT s.Server_Id INTO id FROM Servers s
     WHERE s.Server_Id = Server_Id OR (Server_Id IS NULL AND s.Server_Name = Server_Name);
    SELECT s.* FROM Servers_Extended s WHERE s.Server_Id = id;
    SELECT c.* FROM ServerConfigurations_Extended c WHERE c.Server_Id = id
     ORDER BY c.ServerConfigurationType_Name, c.ServerConfigurationKey_Name;
    SELECT e.Environment_Id, e.Environment_Name, e.Parent_Environment_Id, e.Parent_Environment_Name
      FROM Environments_Extended e JOIN EnvironmentServers es ON es.Environment_Id = e.Environment_Id
     WHERE es.Server_Id = id ORDER BY e.Environment_Name;
    SELECT r.* FROM ServerRoleServers_Extended r WHERE r.Server_Id = id ORDER BY r.ServerRole_Name;
END$$

-- Servers matching every given filter, then their roles and environments.
CREATE PROCEDURE Servers_SearchServers(IN Has_ServerRole_Id INT, IN In_Environment_Id INT, IN Server_NamesCsv TEXT, IN Has_ServerRole_NamesCsv TEXT, IN In_Environment_NamesCsv TEXT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS FoundServers;
    CREATE TEMPORARY TABLE FoundServers (Server_Id INT NOT NULL PRIMARY KEY);
    INSERT INTO FoundServers (Server_Id)
    SELECT s.Server_Id FROM Servers s
     WHERE (Has_ServerRole_Id IS NULL OR EXISTS (SELECT 1 FROM ServerRoleServers srs WHERE srs.Server_Id = s.Server_Id AND srs.ServerRole_Id = Has_ServerRole_Id))
       AND (In_Environment_Id IS NULL OR EXISTS (SELECT 1 FROM EnvironmentServers es WHERE es.Server_Id = s.Server_Id AND es.Environment_Id = In_Environment_Id))
       AND (Server_NamesCsv IS NULL OR FIND_IN_SET(s.Server_Name, Server_NamesCsv) > 0)
       AND (Has_ServerRole_NamesCsv IS NULL OR EXISTS (
                SELECT 1 FROM ServerRoleServers srs JOIN ServerRoles r ON r.ServerRole_Id = srs.ServerRole_Id
                 WHERE srs.Server_Id = s.Server_Id AND FIND_IN_SET(r.ServerRole_Name, Has_ServerRole_NamesCsv) > 0))
       AND (In_Environment_NamesCsv IS NULL OR EXISTS (
                SELECT 1 FROM EnvironmentServers es JOIN Environments e ON e.Environment_Id = es.Environment_Id
                 WHERE es.Server_Id = s.Server_Id AND FIND_IN_SET(e.Environment_Name, In_Environment_NamesCsv) > 0));

    SELECT s.* FROM Servers_Extended s JOIN FoundServers f ON f.Server_Id = s.Server_Id ORDER BY s.Server_Name;
    SELECT srs.ServerRole_Id, srs.Server_Id FROM ServerRoleServers srs JOIN FoundServers f ON f.Server_Id = srs.Server_Id;
    SELECT es.* FROM EnvironmentServers_Extended es JOIN FoundServers f ON f.Server_Id = es.Server_Id;
    SELECT r.ServerRole_Id, r.ServerRole_Name, r.Raft_Id, r.CollectOperations_Csv FROM ServerRoles r
     WHERE EXISTS (SELECT 1 FROM ServerRoleServers srs JOIN FoundServers f ON f.Server_Id = srs.Server_Id WHERE srs.ServerRole_Id = r.ServerRole_Id)
     ORDER BY r.ServerRole_Name;
    SELECT e.Environment_Id, e.Environment_Name, e.Parent_Environment_Id, e.Parent_Environment_Name FROM Environments_Extended e
     WHERE EXISTS (SELECT 1 FROM EnvironmentServers es JOIN FoundServers f ON f.Server_Id = es.Server_Id WHERE es.Environment_Id = e.Environment_Id)
     ORDER BY e.Environment_Name;
    DROP TEMPORARY TABLE FoundServers;
END$$

-- Each csv, when given, replaces that list.
CREATE PROCEDURE Servers_CreateOrUpdateServer(IN Server_Name VARCHAR(255), IN RoutineConfigurationUsage_Code VARCHAR(10), IN ServerRoleIds_Csv TEXT, IN EnvironmentIds_Csv TEXT, IN Agent_Configuration LONGTEXT, IN Active_Indicator CHAR(1), IN CollectOperations_Csv TEXT, INOUT Server_Id INT)
BEGIN
    IF Server_Id IS NULL THEN
        INSERT INTO Servers (Server_Name, RoutineConfigurationUsage_Code, Agent_Configuration, Active_Indicator, CollectOperations_Csv)
        VALUES (Server_Name, COALESCE(RoutineConfigurationUsage_Code, 'M'), Agent_Configuration, COALESCE(Active_Indicator, 'Y'), CollectOperations_Csv);
        SET Server_Id = LAST_INSERT_ID();
    ELSE
        IF NOT EXISTS (SELECT 1 FROM Servers s WHERE s.Server_Id = Server_Id) THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Server not found.';
        END IF;
        UPDATE Servers s
           SET s.Server_Name = Server_Name,
               s.RoutineConfigurationUsage_Code = COALESCE(RoutineConfigurationUsage_Code, s.RoutineConfigurationUsage_Code),
               s.Agent_Configuration = COALESCE(Agent_Configuration, s.Agent_Configuration),
               s.Active_Indicator = COALESCE(Active_Indicator, s.Active_Indicator),
               s.CollectOperations_Csv = COALESCE(CollectOperations_Csv, s.CollectOperations_Csv)
         WHERE s.Server_Id = Server_Id;
    END IF;
    IF ServerRoleIds_Csv IS NOT NULL THEN
        DELETE srs FROM ServerRoleServers srs WHERE srs.Server_Id = Server_Id;
        INSERT INTO ServerRoleServers (ServerRole_Id, Server_Id)
        SELECT r.ServerRole_Id, Server_Id FROM ServerRoles r WHERE FIND_IN_SET(r.ServerRole_Id, REPLACE(ServerRoleIds_Csv, ' ', '')) > 0;
    END IF;
    IF EnvironmentIds_Csv IS NOT NULL THEN
        DELETE es FROM EnvironmentServers es WHERE es.Server_Id = Server_Id;
        INSERT INTO EnvironmentServers (Environment_Id, Server_Id)
        SELECT e.Environment_Id, Server_Id FROM Environments e WHERE FIND_IN_SET(e.Environment_Id, REPLACE(EnvironmentIds_Csv, ' ', '')) > 0;
    END IF;
END$$

CREATE PROCEDURE Servers_DeleteServer(IN Server_Id INT)
BEGIN
    DELETE s FROM Servers s WHERE s.Server_Id = Server_Id;
END$$

-- Null values leave the stored ones alone.
CREATE PROCEDURE Servers_UpdateServerStatus(IN Server_Id INT, IN ServerStatus_Code VARCHAR(10), IN Agent_Version VARCHAR(50), IN ServerInformation_Configuration LONGTEXT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Servers s WHERE s.Server_Id = Server_Id) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Server not found.';
    END IF;
    UPDATE Servers s
       SET s.ServerStatus_Code = COALESCE(ServerStatus_Code, s.ServerStatus_Code),
           s.Agent_Version = COALESCE(Agent_Version, s.Agent_Version),
           s.ServerInformation_Configuration = COALESCE(ServerInformation_Configuration, s.ServerInformation_Configuration),
           s.StatusUpdated_Date = UTC_TIMESTAMP(3)
     WHERE s.Server_Id = Server_Id;
END$$

-- Replaces the server's collected configuration (only that collected for the listed roles,
-- when LimitToRoleIds_Csv is given) with the rows of the table parameter.
CREATE PROCEDURE Servers_RecordConfiguration(IN Server_Id INT, IN Execution_Id INT, IN LimitToRoleIds_Csv TEXT, IN ServerConfigurationEntry_Table LONGTEXT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Servers s WHERE s.Server_Id = Server_Id) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Server not found.';
    END IF;
    DELETE c FROM ServerConfigurations c
     WHERE c.Server_Id = Server_Id
       AND (LimitToRoleIds_Csv IS NULL OR FIND_IN_SET(c.CollectedFor_ServerRole_Id, REPLACE(LimitToRoleIds_Csv, ' ', '')) > 0);
    INSERT INTO ServerConfigurations (Server_Id, ServerConfigurationType_Name, ServerConfigurationKey_Name, DriftDetected_Indicator,
                                      CollectedFor_ServerRole_Id, CollectedOn_Execution_Id, Collected_Date, ServerConfiguration_Configuration)
    SELECT Server_Id, t.TypeName, t.KeyName, COALESCE(t.Drift, 'N'), t.RoleId, Execution_Id, UTC_TIMESTAMP(3), t.Config
      FROM JSON_TABLE(COALESCE(ServerConfigurationEntry_Table, '[]'), '$[*]' COLUMNS (
              TypeName VARCHAR(50) PATH '$.ServerConfigurationType_Name',
              KeyName VARCHAR(255) PATH '$.ServerConfigurationKey_Name',
              Drift CHAR(1) PATH '$.DriftDetected_Indicator',
              RoleId INT PATH '$.CollectedFor_ServerRole_Id',
              Config LONGTEXT PATH '$.ServerConfiguration_Configuration')) t
    ON DUPLICATE KEY UPDATE DriftDetected_Indicator = VALUES(DriftDetected_Indicator),
                            CollectedFor_ServerRole_Id = VALUES(CollectedFor_ServerRole_Id),
                            CollectedOn_Execution_Id = VALUES(CollectedOn_Execution_Id),
                            Collected_Date = VALUES(Collected_Date),
                            ServerConfiguration_Configuration = VALUES(ServerConfiguration_Configuration);
    UPDATE Servers s SET s.LatestCollection_Execution_Id = COALESCE(Execution_Id, s.LatestCollection_Execution_Id) WHERE s.Server_Id = Server_Id;
END$$

CREATE PROCEDURE ServerConfigurations_GetConfiguration(IN Server_Id INT, IN ServerConfigurationType_Name VARCHAR(50), IN ServerConfigurationKey_Name VARCHAR(255))
BEGIN
    SELECT c.* FROM ServerConfigurations_Extended c
     WHERE c.Server_Id = Server_Id
       AND (ServerConfigurationType_Name IS NULL OR c.ServerConfigurationType_Name = ServerConfigurationType_Name)
       AND (ServerConfigurationKey_Name IS NULL OR c.ServerConfigurationKey_Name = ServerConfigurationKey_Name);
END$$

-- ---------------------------------------------------------------- infrastructure

CREATE PROCEDURE Infrastructure_GetInfrastructure()
BEGIN
    SELECT s.Server_Id, s.Server_Name, s.Agent_Configuration, s.Agent_Version, s.Active_Indicator, s.ServerStatus_Code
      FROM Servers s ORDER BY s.Server_Name;
    SELECT e.* FROM Environments_Extended e ORDER BY e.Environment_Name;
    SELECT r.ServerRole_Id, r.ServerRole_Name, r.Raft_Id, r.CollectOperations_Csv FROM ServerRoles r ORDER BY r.ServerRole_Name;
    SELECT es.* FROM EnvironmentServers_Extended es;
    SELECT srs.ServerRole_Id, srs.Server_Id FROM ServerRoleServers srs;
    SELECT d.* FROM ServerRoleDependencies_Extended d;
    SELECT v.* FROM Variables_Extended v ORDER BY v.Variable_Name;
END$$

-- ---------------------------------------------------------------- variables

CREATE PROCEDURE Variables_GetVariables()
BEGIN
    SELECT v.* FROM Variables_Extended v ORDER BY v.Variable_Name;
END$$

CREATE PROCEDURE Variables_GetVariable(IN Variable_Id INT)
BEGIN
    SELECT v.* FROM Variables_Extended v WHERE v.Variable_Id = Variable_Id;
END$$

-- The variables set at exactly this scope (nulls match nulls).
CREATE PROCEDURE Variables_GetVariablesForScope(IN Server_Id INT, IN Environment_Id INT, IN ServerRole_Id INT)
BEGIN
    SELECT v.* FROM Variables_Extended v
     WHERE v.Server_Id <=> Server_Id AND v.Environment_Id <=> Environment_Id AND v.ServerRole_Id <=> ServerRole_Id
     ORDER BY v.Variable_Name;
END$$

-- The variables a scope can see: every part of a variable's scope that is set must match the
-- given scope. With ExpandRolesAndEnvironments_Indicator = 'Y', a server also sees the variables
-- of its roles and environments.
CREATE PROCEDURE Variables_GetVariablesAccessibleFromScope(IN Server_Id INT, IN Environment_Id INT, IN ServerRole_Id INT, IN Variable_Name VARCHAR(255), IN ExpandRolesAndEnvironments_Indicator CHAR(1), IN IncludeSystemVariables_Indicator CHAR(1))
BEGIN
    SELECT v.* FROM Variables_Extended v
     WHERE (Variable_Name IS NULL OR v.Variable_Name = Variable_Name)
       AND (v.Server_Id IS NULL OR v.Server_Id = Server_Id)
       AND (v.Environment_Id IS NULL OR v.Environment_Id = Environment_Id
            OR (ExpandRolesAndEnvironments_Indicator = 'Y' AND EXISTS (SELECT 1 FROM EnvironmentServers es WHERE es.Server_Id = Server_Id AND es.Environment_Id = v.Environment_Id)))
       AND (v.ServerRole_Id IS NULL OR v.ServerRole_Id = ServerRole_Id
            OR (ExpandRolesAndEnvironments_Indicator = 'Y' AND EXISTS (SELECT 1 FROM ServerRoleServers srs WHERE srs.Server_Id = Server_Id AND srs.ServerRole_Id = v.ServerRole_Id)))
     ORDER BY v.Variable_Name;
END$$

CREATE PROCEDURE Variables_CreateOrUpdateVariable(IN Variable_Name VARCHAR(255), IN ValueType_Code VARCHAR(10), IN Variable_Value LONGBLOB, IN Server_Id INT, IN Environment_Id INT, IN ServerRole_Id INT, IN Sensitive_Indicator CHAR(1), IN EvaluateVariables_Indicator CHAR(1), INOUT Variable_Id INT)
BEGIN
    IF Variable_Id IS NULL THEN
        SELECT v.Variable_Id INTO Variable_Id FROM Variables v
         WHERE v.Variable_Name = Variable_Name AND v.Server_Id <=> Server_Id AND v.Environment_Id <=> Environment_Id AND v.ServerRole_Id <=> ServerRole_Id
         LIMIT 1;
    ELSEIF NOT EXISTS (SELECT 1 FROM Variables v WHERE v.Variable_Id = Variable_Id) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Variable not found.';
    END IF;
    IF Variable_Id IS NULL THEN
        INSERT INTO Variables (Variable_Name, ValueType_Code, Variable_Value, Server_Id, Environment_Id, ServerRole_Id, Sensitive_Indicator, EvaluateVariables_Indicator)
        VALUES (Variable_Name, COALESCE(ValueType_Code, 'S'), Variable_Value, Server_Id, Environment_Id, ServerRole_Id, COALESCE(Sensitive_Indicator, 'N'), COALESCE(EvaluateVariables_Indicator, 'N'));
        SET Variable_Id = LAST_INSERT_ID();
    ELSE
        UPDATE Variables v
           SET v.Variable_Name = Variable_Name, v.ValueType_Code = COALESCE(ValueType_Code, v.ValueType_Code), v.Variable_Value = Variable_Value,
               v.Server_Id = Server_Id, v.Environment_Id = Environment_Id, v.ServerRole_Id = ServerRole_Id,
               v.Sensitive_Indicator = COALESCE(Sensitive_Indicator, v.Sensitive_Indicator),
               v.EvaluateVariables_Indicator = COALESCE(EvaluateVariables_Indicator, v.EvaluateVariables_Indicator)
         WHERE v.Variable_Id = Variable_Id;
    END IF;
END$$

CREATE PROCEDURE Variables_DeleteVariable(IN Variable_Id INT)
BEGIN
    DELETE v FROM Variables v WHERE v.Variable_Id = Variable_Id;
END$$

-- ---------------------------------------------------------------- credentials and secure resources

CREATE PROCEDURE Credentials_GetCredentials()
BEGIN
    SELECT c.* FROM Credentials_Extended c ORDER BY c.LegacyResourceCredentialType_Name, c.Credential_Name;
END$$

CREATE PROCEDURE Credentials_GetCredential(IN Credential_Id INT)
BEGIN
    SELECT c.* FROM Credentials_Extended c WHERE c.Credential_Id = Credential_Id;
END$$

-- A null type matches credentials of any type.
CREATE PROCEDURE Credentials_GetCredentialByName(IN LegacyResourceCredentialType_Name VARCHAR(255), IN Credential_Name VARCHAR(255))
BEGIN
    SELECT c.* FROM Credentials_Extended c
     WHERE c.Credential_Name = Credential_Name
       AND (LegacyResourceCredentialType_Name IS NULL OR c.LegacyResourceCredentialType_Name = LegacyResourceCredentialType_Name)
     ORDER BY c.Environment_Id;
END$$

CREATE PROCEDURE Credentials_CreateOrUpdateCredential(IN Credential_Name VARCHAR(255), IN Environment_Id INT, IN LegacyResourceCredentialType_Name VARCHAR(255), IN Configuration_Xml LONGTEXT, IN AllowFunctionAccess_Indicator CHAR(1), INOUT Credential_Id INT)
BEGIN
    IF Credential_Id IS NULL THEN
        INSERT INTO Credentials (Credential_Name, Environment_Id, LegacyResourceCredentialType_Name, Configuration_Xml, AllowFunctionAccess_Indicator)
        VALUES (Credential_Name, Environment_Id, LegacyResourceCredentialType_Name, Configuration_Xml, COALESCE(AllowFunctionAccess_Indicator, 'N'));
        SET Credential_Id = LAST_INSERT_ID();
    ELSE
        IF NOT EXISTS (SELECT 1 FROM Credentials c WHERE c.Credential_Id = Credential_Id) THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Credential not found.';
        END IF;
        UPDATE Credentials c
           SET c.Credential_Name = Credential_Name, c.Environment_Id = Environment_Id,
               c.LegacyResourceCredentialType_Name = LegacyResourceCredentialType_Name, c.Configuration_Xml = Configuration_Xml,
               c.AllowFunctionAccess_Indicator = COALESCE(AllowFunctionAccess_Indicator, c.AllowFunctionAccess_Indicator)
         WHERE c.Credential_Id = Credential_Id;
    END IF;
END$$

-- Returns the deleted row.
CREATE PROCEDURE Credentials_DeleteCredential(IN Credential_Id INT)
BEGIN
    SELECT c.* FROM Credentials_Extended c WHERE c.Credential_Id = Credential_Id;
    DELETE c FROM Credentials c WHERE c.Credential_Id = Credential_Id;
END$$

CREATE PROCEDURE SecureResources_GetSecureResources()
BEGIN
    SELECT r.SecureResource_Id, r.SecureResource_Name, r.SecureResource_Description, r.Configuration_Xml, r.Credential_Name
      FROM SecureResources r ORDER BY r.SecureResource_Name;
END$$

CREATE PROCEDURE SecureResources_GetSecureResource(IN SecureResource_Id INT)
BEGIN
    SELECT r.SecureResource_Id, r.SecureResource_Name, r.SecureResource_Description, r.Configuration_Xml, r.Credential_Name
      FROM SecureResources r WHERE r.SecureResource_Id = SecureResource_Id;
END$$

CREATE PROCEDURE SecureResources_CreateOrUpdateSecureResource(IN SecureResource_Name VARCHAR(255), IN SecureResource_Description VARCHAR(1000), IN Configuration_Xml LONGTEXT, IN Credential_Name VARCHAR(255), INOUT SecureResource_Id INT)
BEGIN
    IF SecureResource_Id IS NULL THEN
        INSERT INTO SecureResources (SecureResource_Name, SecureResource_Description, Configuration_Xml, Credential_Name)
        VALUES (SecureResource_Name, SecureResource_Description, Configuration_Xml, Credential_Name);
        SET SecureResource_Id = LAST_INSERT_ID();
    ELSE
        IF NOT EXISTS (SELECT 1 FROM SecureResources r WHERE r.SecureResource_Id = SecureResource_Id) THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Secure resource not found.';
        END IF;
        UPDATE SecureResources r
           SET r.SecureResource_Name = SecureResource_Name, r.SecureResource_Description = SecureResource_Description,
               r.Configuration_Xml = Configuration_Xml, r.Credential_Name = Credential_Name
         WHERE r.SecureResource_Id = SecureResource_Id;
    END IF;
END$$

CREATE PROCEDURE SecureResources_DeleteSecureResource(IN SecureResource_Id INT)
BEGIN
    DELETE r FROM SecureResources r WHERE r.SecureResource_Id = SecureResource_Id;
END$$

-- ---------------------------------------------------------------- rafts

CREATE PROCEDURE Rafts_GetRafts()
BEGIN
    SELECT ra.* FROM Rafts_Extended ra ORDER BY ra.Raft_Name;
END$$

CREATE PROCEDURE Rafts_GetRaft(IN Raft_Id INT)
BEGIN
    SELECT ra.* FROM Rafts_Extended ra WHERE ra.Raft_Id = Raft_Id;
END$$

CREATE PROCEDURE Rafts_CreateOrUpdateRaft(IN Raft_Name VARCHAR(255), IN Environment_Id INT, IN Raft_Configuration LONGTEXT, IN RestrictToPipelineRafts_Indicator CHAR(1), INOUT Raft_Id INT)
BEGIN
    IF Raft_Id IS NULL THEN
        INSERT INTO Rafts (Raft_Name, Environment_Id, Raft_Configuration, RestrictToPipelineRafts_Indicator)
        VALUES (Raft_Name, Environment_Id, Raft_Configuration, COALESCE(RestrictToPipelineRafts_Indicator, 'N'));
        SET Raft_Id = LAST_INSERT_ID();
    ELSE
        IF NOT EXISTS (SELECT 1 FROM Rafts ra WHERE ra.Raft_Id = Raft_Id) THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Raft not found.';
        END IF;
        UPDATE Rafts ra
           SET ra.Raft_Name = Raft_Name, ra.Environment_Id = Environment_Id, ra.Raft_Configuration = Raft_Configuration,
               ra.RestrictToPipelineRafts_Indicator = COALESCE(RestrictToPipelineRafts_Indicator, ra.RestrictToPipelineRafts_Indicator)
         WHERE ra.Raft_Id = Raft_Id;
    END IF;
END$$

CREATE PROCEDURE Rafts_DeleteRaft(IN Raft_Id INT)
BEGIN
    DELETE ra FROM Rafts ra WHERE ra.Raft_Id = Raft_Id;
END$$

-- Contents only with IncludeContents_Indicator = 'Y'; null filters match everything.
CREATE PROCEDURE Rafts_GetRaftItems(IN Raft_Id INT, IN RaftItemType_Code INT, IN RaftItem_Name VARCHAR(255), IN IncludeContents_Indicator CHAR(1))
BEGIN
    SELECT i.RaftItem_Id, i.Raft_Id, i.Raft_Name, i.RaftItemType_Code, i.RaftItem_Name, i.ModifiedOn_Date, i.ModifiedBy_User_Name,
           i.ActiveVersion_Number, IF(IncludeContents_Indicator = 'Y', i.Content_Bytes, NULL) AS Content_Bytes
      FROM RaftItems_Extended i
     WHERE (Raft_Id IS NULL OR i.Raft_Id = Raft_Id)
       AND (RaftItemType_Code IS NULL OR i.RaftItemType_Code = RaftItemType_Code)
       AND (RaftItem_Name IS NULL OR i.RaftItem_Name = RaftItem_Name)
     ORDER BY i.RaftItem_Name;
END$$

-- Saves the content as a new version of the item (found by id, else by raft, type and name).
CREATE PROCEDURE Rafts_CreateOrUpdateRaftItem(IN Raft_Id INT, IN RaftItemType_Code INT, IN RaftItem_Name VARCHAR(255), IN ModifiedOn_Date DATETIME(3), IN ModifiedBy_User_Name VARCHAR(255), IN Content_Bytes LONGBLOB, INOUT RaftItem_Id INT)
BEGIN
    DECLARE version INT;
    IF RaftItem_Id IS NULL THEN
        SELECT i.RaftItem_Id INTO RaftItem_Id FROM RaftItems i
         WHERE i.Raft_Id = Raft_Id AND i.RaftItemType_Code = RaftItemType_Code AND i.RaftItem_Name = RaftItem_Name;
    ELSEIF NOT EXISTS (SELECT 1 FROM RaftItems i WHERE i.RaftItem_Id = RaftItem_Id) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Raft item not found.';
    END IF;
    IF RaftItem_Id IS NULL THEN
        INSERT INTO RaftItems (Raft_Id, RaftItemType_Code, RaftItem_Name, ModifiedOn_Date, ModifiedBy_User_Name, ActiveVersion_Number, Content_Bytes)
        VALUES (Raft_Id, RaftItemType_Code, RaftItem_Name, COALESCE(ModifiedOn_Date, UTC_TIMESTAMP(3)), ModifiedBy_User_Name, 1, Content_Bytes);
        SET RaftItem_Id = LAST_INSERT_ID();
        SET version = 1;
    ELSE
        SELECT COALESCE(MAX(v.RaftItemVersion_Number), 0) + 1 INTO version FROM RaftItemVersions v WHERE v.RaftItem_Id = RaftItem_Id;
        UPDATE RaftItems i
           SET i.ModifiedOn_Date = COALESCE(ModifiedOn_Date, UTC_TIMESTAMP(3)), i.ModifiedBy_User_Name = ModifiedBy_User_Name,
               i.ActiveVersion_Number = version, i.Content_Bytes = Content_Bytes
         WHERE i.RaftItem_Id = RaftItem_Id;
    END IF;
    INSERT INTO RaftItemVersions (RaftItem_Id, RaftItemVersion_Number, ModifiedOn_Date, ModifiedBy_User_Name, Content_Bytes)
    VALUES (RaftItem_Id, version, COALESCE(ModifiedOn_Date, UTC_TIMESTAMP(3)), ModifiedBy_User_Name, Content_Bytes);
END$$

CREATE PROCEDURE Rafts_GetRaftItemVersions(IN RaftItem_Id INT)
BEGIN
    SELECT v.RaftItem_Id, v.RaftItemVersion_Number, v.ModifiedOn_Date, v.ModifiedBy_User_Name, v.Content_Bytes
      FROM RaftItemVersions v WHERE v.RaftItem_Id = RaftItem_Id ORDER BY v.RaftItemVersion_Number DESC;
END$$

-- The item goes with its history (the history is kept in no other table).
CREATE PROCEDURE Rafts_DeleteRaftItem(IN Raft_Id INT, IN RaftItemType_Code INT, IN RaftItem_Name VARCHAR(255), IN PurgeHistory_Indicator CHAR(1))
BEGIN
    DELETE i FROM RaftItems i WHERE i.Raft_Id = Raft_Id AND i.RaftItemType_Code = RaftItemType_Code AND i.RaftItem_Name = RaftItem_Name;
END$$

CREATE PROCEDURE Rafts_RenameRaftItem(IN RaftItem_Id INT, IN RaftItem_Name VARCHAR(255))
BEGIN
    UPDATE RaftItems i SET i.RaftItem_Name = RaftItem_Name WHERE i.RaftItem_Id = RaftItem_Id;
END$$

CREATE PROCEDURE Rafts_GetRaftVariables(IN Raft_Id INT)
BEGIN
    SELECT v.Raft_Id, v.Variable_Name, v.ValueType_Code, v.Variable_Value FROM RaftVariables v WHERE v.Raft_Id = Raft_Id ORDER BY v.Variable_Name;
END$$

-- A null value removes the variable.
CREATE PROCEDURE Rafts_CreateOrUpdateRaftVariable(IN Raft_Id INT, IN Variable_Name VARCHAR(255), IN ValueType_Code VARCHAR(10), IN Variable_Value LONGTEXT)
BEGIN
    DELETE v FROM RaftVariables v WHERE v.Raft_Id = Raft_Id AND v.Variable_Name = Variable_Name;
    IF Variable_Value IS NOT NULL THEN
        INSERT INTO RaftVariables (Raft_Id, Variable_Name, ValueType_Code, Variable_Value) VALUES (Raft_Id, Variable_Name, COALESCE(ValueType_Code, 'S'), Variable_Value);
    END IF;
END$$

-- ---------------------------------------------------------------- executions and logs

CREATE PROCEDURE Executions_CreateExecution(IN ExecutionType_Code VARCHAR(10), IN Start_Date DATETIME(3), IN ExecutionRunState_Code VARCHAR(10), IN ExecutionType_Name VARCHAR(255), IN Execution_Configuration LONGTEXT, IN Job_Id INT, IN Server_Id INT, IN AssignClusterNode_Indicator CHAR(1), IN CreatedBy_User_Name VARCHAR(255), INOUT Execution_Id INT)
BEGIN
    INSERT INTO Executions (ExecutionType_Code, ExecutionType_Name, ExecutionRunState_Code, Start_Date, Execution_Configuration, Job_Id, Server_Id, ClusterNode_Id, CreatedBy_User_Name)
    VALUES (ExecutionType_Code, ExecutionType_Name, ExecutionRunState_Code, COALESCE(Start_Date, UTC_TIMESTAMP(3)), Execution_Configuration, Job_Id, Server_Id,
            IF(AssignClusterNode_Indicator = 'Y', (SELECT n.ClusterNode_Id FROM ClusterNodes n WHERE n.Primary_Indicator = 'Y' AND n.Stale_Indicator = 'N' LIMIT 1), NULL),
            CreatedBy_User_Name);
    SET Execution_Id = LAST_INSERT_ID();
END$$

CREATE PROCEDURE Executions_GetExecution(IN Execution_Id INT)
BEGIN
    SELECT x.* FROM Executions_Extended x WHERE x.Execution_Id = Execution_Id;
END$$

CREATE PROCEDURE Executions_CompleteExecution(IN Execution_Id INT, IN End_Date DATETIME(3), IN ExecutionStatus_Code VARCHAR(10))
BEGIN
    UPDATE Executions x
       SET x.End_Date = COALESCE(End_Date, UTC_TIMESTAMP(3)), x.ExecutionStatus_Code = ExecutionStatus_Code, x.ExecutionRunState_Code = 'C'
     WHERE x.Execution_Id = Execution_Id;
END$$

CREATE PROCEDURE Executions_BeginExecution(IN Execution_Id INT)
BEGIN
    UPDATE Executions x SET x.ExecutionRunState_Code = 'X' WHERE x.Execution_Id = Execution_Id;
END$$

-- Marks the execution for cancelling; the service that runs it cancels it.
CREATE PROCEDURE Executions_CancelExecution(IN Execution_Id INT, IN CanceledBy_User_Name VARCHAR(255))
BEGIN
    UPDATE Executions x SET x.CanceledBy_User_Name = CanceledBy_User_Name WHERE x.Execution_Id = Execution_Id AND x.ExecutionRunState_Code <> 'C';
END$$

-- The pending executions, and the executing ones marked for cancelling, of the node or of none.
CREATE PROCEDURE Executions_GetExecutionsToExecuteOrCancel(IN ClusterNode_Id INT)
BEGIN
    SELECT x.* FROM Executions_Extended x
     WHERE (x.ExecutionRunState_Code = 'P' OR (x.ExecutionRunState_Code = 'X' AND x.CanceledBy_User_Name IS NOT NULL))
       AND (x.ClusterNode_Id IS NULL OR x.ClusterNode_Id = ClusterNode_Id)
     ORDER BY x.Execution_Id;
END$$

-- At the service's start, what an earlier run left executing was cut off: it completes as failed.
CREATE PROCEDURE Executions_ServiceStartCleanup()
BEGIN
    UPDATE Executions x SET x.End_Date = UTC_TIMESTAMP(3), x.ExecutionStatus_Code = 'E', x.ExecutionRunState_Code = 'C'
     WHERE x.ExecutionRunState_Code = 'X';
END$$

-- The next scope number of the execution, unless one is given.
CREATE PROCEDURE Executions_CreateLogScope(IN Execution_Id INT, IN Scope_Name VARBINARY(2000), IN Parent_Scope_Sequence INT, IN Start_Date DATETIME(3), INOUT Scope_Sequence INT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Executions x WHERE x.Execution_Id = Execution_Id) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Execution not found.';
    END IF;
    IF Scope_Sequence IS NULL THEN
        SELECT COALESCE(MAX(l.Scope_Sequence), 0) + 1 INTO Scope_Sequence FROM ScopedExecutionLogs l WHERE l.Execution_Id = Execution_Id;
    END IF;
    INSERT INTO ScopedExecutionLogs (Execution_Id, Scope_Sequence, Parent_Scope_Sequence, Scope_Name, Start_Date)
    VALUES (Execution_Id, Scope_Sequence, Parent_Scope_Sequence, Scope_Name, COALESCE(Start_Date, UTC_TIMESTAMP(3)));
END$$

-- Without a level, the scope's highest is that of its entries; SetHighest_Indicator = 'Y'
-- keeps the higher of the stored and the given level.
CREATE PROCEDURE Executions_CompleteLogScope(IN Execution_Id INT, IN Scope_Sequence INT, IN End_Date DATETIME(3), IN HighestLogEntry_Level INT, IN SetHighest_Indicator CHAR(1))
BEGIN
    UPDATE ScopedExecutionLogs l
       SET l.End_Date = COALESCE(End_Date, UTC_TIMESTAMP(3)),
           l.HighestLogEntry_Level = CASE
               WHEN HighestLogEntry_Level IS NULL THEN
                   (SELECT MAX(e.LogEntry_Level) FROM ScopedExecutionLogEntries e WHERE e.Execution_Id = Execution_Id AND e.Scope_Sequence = Scope_Sequence)
               WHEN SetHighest_Indicator = 'Y' THEN GREATEST(COALESCE(l.HighestLogEntry_Level, HighestLogEntry_Level), HighestLogEntry_Level)
               ELSE HighestLogEntry_Level END
     WHERE l.Execution_Id = Execution_Id AND l.Scope_Sequence = Scope_Sequence;
    IF ROW_COUNT() = 0 AND NOT EXISTS (SELECT 1 FROM ScopedExecutionLogs l WHERE l.Execution_Id = Execution_Id AND l.Scope_Sequence = Scope_Sequence) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Log scope not found.';
    END IF;
END$$

-- Entry numbers run through the whole execution; without one, the next is taken.
CREATE PROCEDURE Executions_AddLogEntry(IN Execution_Id INT, IN Scope_Sequence INT, IN LogEntry_Level INT, IN LogEntry_Text LONGBLOB, IN LogEntry_Date DATETIME(3), IN LogEntry_Sequence INT)
BEGIN
    IF LogEntry_Sequence IS NULL THEN
        SELECT COALESCE(MAX(e.LogEntry_Sequence), 0) + 1 INTO LogEntry_Sequence FROM ScopedExecutionLogEntries e WHERE e.Execution_Id = Execution_Id;
    END IF;
    INSERT INTO ScopedExecutionLogEntries (Execution_Id, LogEntry_Sequence, Scope_Sequence, LogEntry_Level, LogEntry_Text, LogEntry_Date)
    VALUES (Execution_Id, LogEntry_Sequence, Scope_Sequence, LogEntry_Level, LogEntry_Text, COALESCE(LogEntry_Date, UTC_TIMESTAMP(3)));
END$$

-- Each row's LogEntry_Sequence is added to Start_Sequence (by default the execution's last entry number).
CREATE PROCEDURE Executions_AddLogEntries(IN Execution_Id INT, IN Scope_Sequence INT, IN LogEntries_Table LONGTEXT, IN Start_Sequence INT)
BEGIN
    IF Start_Sequence IS NULL THEN
        SELECT COALESCE(MAX(e.LogEntry_Sequence), 0) INTO Start_Sequence FROM ScopedExecutionLogEntries e WHERE e.Execution_Id = Execution_Id;
    END IF;
    INSERT INTO ScopedExecutionLogEntries (Execution_Id, LogEntry_Sequence, Scope_Sequence, LogEntry_Level, LogEntry_Text, LogEntry_Date)
    SELECT Execution_Id, Start_Sequence + t.Seq, Scope_Sequence, t.Lvl, FROM_BASE64(t.Txt), COALESCE(t.Dt, UTC_TIMESTAMP(3))
      FROM JSON_TABLE(COALESCE(LogEntries_Table, '[]'), '$[*]' COLUMNS (
              Seq INT PATH '$.LogEntry_Sequence',
              Lvl INT PATH '$.LogEntry_Level',
              Txt LONGTEXT PATH '$.LogEntry_Text',
              Dt DATETIME(3) PATH '$.LogEntry_Date')) t;
END$$

CREATE PROCEDURE Executions_GetExecutionLogScopes(IN Execution_Id INT)
BEGIN
    SELECT l.Execution_Id, l.Scope_Sequence, l.Parent_Scope_Sequence, l.Scope_Name, l.Start_Date, l.End_Date, l.HighestLogEntry_Level
      FROM ScopedExecutionLogs l WHERE l.Execution_Id = Execution_Id ORDER BY l.Scope_Sequence;
END$$

-- Debug entries (level 0) only with IncludeDebug_Indicator = 'Y'.
CREATE PROCEDURE Executions_GetLogEntries(IN Execution_Id INT, IN Scope_Sequence INT, IN Minimum_Scope_HighestLogEntry_Level INT, IN IncludeDebug_Indicator CHAR(1))
BEGIN
    SELECT e.Execution_Id, e.Scope_Sequence, e.LogEntry_Sequence, e.LogEntry_Level, e.LogEntry_Text, e.LogEntry_Date
      FROM ScopedExecutionLogEntries e
      JOIN ScopedExecutionLogs l ON l.Execution_Id = e.Execution_Id AND l.Scope_Sequence = e.Scope_Sequence
     WHERE e.Execution_Id = Execution_Id
       AND (Scope_Sequence IS NULL OR e.Scope_Sequence = Scope_Sequence)
       AND (Minimum_Scope_HighestLogEntry_Level IS NULL OR COALESCE(l.HighestLogEntry_Level, 0) >= Minimum_Scope_HighestLogEntry_Level)
       AND (e.LogEntry_Level > 0 OR IncludeDebug_Indicator = 'Y')
     ORDER BY e.LogEntry_Sequence;
END$$

CREATE PROCEDURE Executions_GetPartialExecutionLog(IN Execution_Id INT, IN Minimum_LogEntry_Sequence INT, IN IncludeDebug_Indicator CHAR(1))
BEGIN
    SELECT e.Execution_Id, e.Scope_Sequence, e.LogEntry_Sequence, e.LogEntry_Level, e.LogEntry_Text, e.LogEntry_Date
      FROM ScopedExecutionLogEntries e
     WHERE e.Execution_Id = Execution_Id
       AND e.LogEntry_Sequence >= COALESCE(Minimum_LogEntry_Sequence, 0)
       AND (e.LogEntry_Level > 0 OR IncludeDebug_Indicator = 'Y')
     ORDER BY e.LogEntry_Sequence;
END$$

CREATE PROCEDURE LogMessages_AddMessage(IN Message_Text LONGTEXT, IN Message_Level INT, IN Category_Name VARCHAR(255), IN Details_Bytes LONGBLOB, IN ShowNotification_Indicator CHAR(1), IN Job_Id INT, IN Server_Id INT, IN Environment_Id INT)
BEGIN
    INSERT INTO LogMessages (Message_Text, Message_Level, Category_Name, Details_Bytes, ShowNotification_Indicator, Logged_Date, Job_Id, Server_Id, Environment_Id)
    VALUES (Message_Text, Message_Level, Category_Name, Details_Bytes, COALESCE(ShowNotification_Indicator, 'N'), UTC_TIMESTAMP(3), Job_Id, Server_Id, Environment_Id);
END$$

-- The newest messages first (Row_Count of them, 100 by default), filtered by what is given.
CREATE PROCEDURE LogMessages_GetMessages(IN Row_Count INT, IN Message_Level INT, IN Category_Name VARCHAR(255), IN Job_Id INT, IN Server_Id INT, IN Environment_Id INT)
BEGIN
    DECLARE n INT DEFAULT COALESCE(Row_Count, 100);
    SELECT m.* FROM LogMessages_Extended m
     WHERE (Message_Level IS NULL OR m.Message_Level >= Message_Level)
       AND (Category_Name IS NULL OR m.Category_Name = Category_Name)
       AND (Job_Id IS NULL OR m.Job_Id = Job_Id)
       AND (Server_Id IS NULL OR m.Server_Id = Server_Id)
       AND (Environment_Id IS NULL OR m.Environment_Id = Environment_Id)
     ORDER BY m.LogMessage_Id DESC
     LIMIT n;
END$$

CREATE PROCEDURE LogMessages_GetMessage(IN LogMessage_Id INT)
BEGIN
    SELECT m.* FROM LogMessages_Extended m WHERE m.LogMessage_Id = LogMessage_Id;
END$$

-- ---------------------------------------------------------------- cluster nodes and agent connections

CREATE PROCEDURE ClusterNodes_CreateOrUpdate(IN Node_Name VARCHAR(255), IN NodeType_Code VARCHAR(10), IN Node_Configuration LONGTEXT, INOUT ClusterNode_Id INT)
BEGIN
    SELECT n.ClusterNode_Id INTO ClusterNode_Id FROM ClusterNodes n WHERE n.Node_Name = Node_Name AND n.NodeType_Code = NodeType_Code;
    IF ClusterNode_Id IS NULL THEN
        INSERT INTO ClusterNodes (Node_Name, NodeType_Code, Node_Configuration, LastActive_Date)
        VALUES (Node_Name, NodeType_Code, Node_Configuration, UTC_TIMESTAMP(3));
        SET ClusterNode_Id = LAST_INSERT_ID();
    ELSE
        UPDATE ClusterNodes n
           SET n.Node_Configuration = Node_Configuration, n.LastActive_Date = UTC_TIMESTAMP(3), n.Stale_Indicator = 'N'
         WHERE n.ClusterNode_Id = ClusterNode_Id;
    END IF;
END$$

CREATE PROCEDURE ClusterNodes_GetNodes()
BEGIN
    SELECT n.ClusterNode_Id, n.Node_Name, n.NodeType_Code, n.Node_Configuration, n.LastActive_Date, n.Primary_Indicator, n.Stale_Indicator
      FROM ClusterNodes n ORDER BY n.Node_Name;
END$$

CREATE PROCEDURE ClusterNodes_DeleteNode(IN Node_Name VARCHAR(255), IN NodeType_Code VARCHAR(10))
BEGIN
    DELETE n FROM ClusterNodes n WHERE n.Node_Name = Node_Name AND n.NodeType_Code = NodeType_Code;
END$$

-- Opened with status 'A' (active) now.
CREATE PROCEDURE AgentConnections_CreateConnection(IN FromAddress_Text VARCHAR(100), INOUT AgentConnection_Id INT)
BEGIN
    INSERT INTO AgentConnections (FromAddress_Text, Connected_Date, ConnectionStatus_Code) VALUES (FromAddress_Text, UTC_TIMESTAMP(3), 'A');
    SET AgentConnection_Id = LAST_INSERT_ID();
END$$

CREATE PROCEDURE AgentConnections_UpdateConnection(IN AgentConnection_Id INT, IN Disconnected_Date DATETIME(3), IN ConnectionStatus_Code VARCHAR(10), IN Details_Text LONGTEXT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM AgentConnections c WHERE c.AgentConnection_Id = AgentConnection_Id) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Agent connection not found.';
    END IF;
    UPDATE AgentConnections c
       SET c.Disconnected_Date = COALESCE(Disconnected_Date, c.Disconnected_Date),
           c.ConnectionStatus_Code = COALESCE(ConnectionStatus_Code, c.ConnectionStatus_Code),
           c.Details_Text = COALESCE(Details_Text, c.Details_Text)
     WHERE c.AgentConnection_Id = AgentConnection_Id;
END$$

CREATE PROCEDURE AgentConnections_GetConnections(IN Max_Count INT)
BEGIN
    DECLARE n INT DEFAULT COALESCE(Max_Count, 50);
    SELECT c.AgentConnection_Id, c.FromAddress_Text, c.Connected_Date, c.Disconnected_Date, c.ConnectionStatus_Code, c.Details_Text
      FROM AgentConnections c ORDER BY c.AgentConnection_Id DESC LIMIT n;
END$$

-- Every still-open connection is marked disconnected ('D') now.
CREATE PROCEDURE AgentConnections_DeactivateAll()
BEGIN
    UPDATE AgentConnections c SET c.ConnectionStatus_Code = 'D', c.Disconnected_Date = UTC_TIMESTAMP(3)
     WHERE c.Disconnected_Date IS NULL;
END$$

CREATE PROCEDURE AgentConnections_DeleteConnection(IN AgentConnection_Id INT)
BEGIN
    DELETE c FROM AgentConnections c WHERE c.AgentConnection_Id = AgentConnection_Id;
END$$

DELIMITER ;
