-- Otter database schema for MariaDB 10.11: the tables the rows in src/Data/Tables.cs come from.
-- Codes are short strings, *_Indicator columns hold 'Y' or 'N', XML travels as text.
-- Run against an empty database before procedures.sql (see create-database.sh).

CREATE TABLE Configuration (
    Key_Name VARCHAR(255) NOT NULL PRIMARY KEY,
    Value_Text LONGTEXT NULL
);

CREATE TABLE UserConfiguration (
    User_Name VARCHAR(255) NOT NULL,
    Key_Name VARCHAR(255) NOT NULL,
    Value_Text LONGTEXT NULL,
    PRIMARY KEY (User_Name, Key_Name)
);

CREATE TABLE UserDirectories (
    UserDirectory_Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserDirectory_Name VARCHAR(255) NOT NULL UNIQUE,
    UserDirectory_Configuration LONGTEXT NULL
);

CREATE TABLE Users (
    User_Name VARCHAR(255) NOT NULL PRIMARY KEY,
    Display_Name VARCHAR(255) NULL,
    Email_Address VARCHAR(255) NULL,
    Password_Bytes VARBINARY(64) NULL,
    Salt_Bytes VARBINARY(64) NULL,
    ChangePasswordOnLogin_Indicator CHAR(1) NOT NULL DEFAULT 'N'
);

CREATE TABLE `Groups` (
    Group_Name VARCHAR(255) NOT NULL PRIMARY KEY
);

CREATE TABLE UserGroups (
    User_Name VARCHAR(255) NOT NULL,
    Group_Name VARCHAR(255) NOT NULL,
    PRIMARY KEY (User_Name, Group_Name),
    FOREIGN KEY (User_Name) REFERENCES Users (User_Name) ON DELETE CASCADE,
    FOREIGN KEY (Group_Name) REFERENCES `Groups` (Group_Name) ON DELETE CASCADE
);

CREATE TABLE Tasks (
    Task_Id INT NOT NULL PRIMARY KEY,
    Task_Name VARCHAR(255) NOT NULL,
    Task_Description VARCHAR(1000) NULL,
    EnvironmentScopable_Indicator CHAR(1) NOT NULL DEFAULT 'N'
);

CREATE TABLE Roles (
    Role_Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Role_Name VARCHAR(255) NOT NULL UNIQUE,
    Role_Description VARCHAR(1000) NULL,
    Anonymous_Indicator CHAR(1) NOT NULL DEFAULT 'N'
);

CREATE TABLE RoleTasks (
    Role_Id INT NOT NULL,
    Task_Id INT NOT NULL,
    PRIMARY KEY (Role_Id, Task_Id),
    FOREIGN KEY (Role_Id) REFERENCES Roles (Role_Id) ON DELETE CASCADE,
    FOREIGN KEY (Task_Id) REFERENCES Tasks (Task_Id) ON DELETE CASCADE
);

CREATE TABLE Environments (
    Environment_Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Environment_Name VARCHAR(255) NOT NULL UNIQUE,
    Parent_Environment_Id INT NULL,
    FOREIGN KEY (Parent_Environment_Id) REFERENCES Environments (Environment_Id)
);

CREATE TABLE Privileges (
    Privilege_Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserDirectory_Id INT NULL,
    Principal_Name VARCHAR(255) NOT NULL,
    PrincipalType_Code VARCHAR(10) NOT NULL,
    Role_Id INT NOT NULL,
    Environment_Id INT NULL,
    PrivilegeType_Code VARCHAR(10) NOT NULL,
    FOREIGN KEY (UserDirectory_Id) REFERENCES UserDirectories (UserDirectory_Id) ON DELETE CASCADE,
    FOREIGN KEY (Role_Id) REFERENCES Roles (Role_Id) ON DELETE CASCADE,
    FOREIGN KEY (Environment_Id) REFERENCES Environments (Environment_Id) ON DELETE CASCADE
);

CREATE TABLE Rafts (
    Raft_Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Raft_Name VARCHAR(255) NOT NULL UNIQUE,
    Environment_Id INT NULL,
    Raft_Configuration LONGTEXT NULL,
    RestrictToPipelineRafts_Indicator CHAR(1) NOT NULL DEFAULT 'N',
    FOREIGN KEY (Environment_Id) REFERENCES Environments (Environment_Id) ON DELETE SET NULL
);

CREATE TABLE RaftItems (
    RaftItem_Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Raft_Id INT NOT NULL,
    RaftItemType_Code INT NOT NULL,
    RaftItem_Name VARCHAR(255) NOT NULL,
    ModifiedOn_Date DATETIME(3) NOT NULL,
    ModifiedBy_User_Name VARCHAR(255) NULL,
    ActiveVersion_Number INT NOT NULL DEFAULT 1,
    Content_Bytes LONGBLOB NULL,
    UNIQUE (Raft_Id, RaftItemType_Code, RaftItem_Name),
    FOREIGN KEY (Raft_Id) REFERENCES Rafts (Raft_Id) ON DELETE CASCADE
);

CREATE TABLE RaftItemVersions (
    RaftItem_Id INT NOT NULL,
    RaftItemVersion_Number INT NOT NULL,
    ModifiedOn_Date DATETIME(3) NOT NULL,
    ModifiedBy_User_Name VARCHAR(255) NULL,
    Content_Bytes LONGBLOB NULL,
    PRIMARY KEY (RaftItem_Id, RaftItemVersion_Number),
    FOREIGN KEY (RaftItem_Id) REFERENCES RaftItems (RaftItem_Id) ON DELETE CASCADE
);

CREATE TABLE RaftVariables (
    Raft_Id INT NOT NULL,
    Variable_Name VARCHAR(255) NOT NULL,
    ValueType_Code VARCHAR(10) NOT NULL,
    Variable_Value LONGTEXT NULL,
    PRIMARY KEY (Raft_Id, Variable_Name),
    FOREIGN KEY (Raft_Id) REFERENCES Rafts (Raft_Id) ON DELETE CASCADE
);

CREATE TABLE DiscoveredRaftItems (
    Raft_Id INT NOT NULL,
    RaftItemType_Code INT NOT NULL,
    RaftItem_Name VARCHAR(255) NOT NULL,
    DisplayName_Text VARCHAR(255) NULL,
    Description_Text LONGTEXT NULL,
    PRIMARY KEY (Raft_Id, RaftItemType_Code, RaftItem_Name),
    FOREIGN KEY (Raft_Id) REFERENCES Rafts (Raft_Id) ON DELETE CASCADE
);

CREATE TABLE ServerRoles (
    ServerRole_Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ServerRole_Name VARCHAR(255) NOT NULL UNIQUE,
    Description_Text LONGTEXT NULL,
    Raft_Id INT NULL,
    CollectOperations_Csv TEXT NULL,
    LatestRemediation_Execution_Id INT NULL,
    FOREIGN KEY (Raft_Id) REFERENCES Rafts (Raft_Id) ON DELETE SET NULL
);

CREATE TABLE ServerRoleDependencies (
    ServerRole_Id INT NOT NULL,
    DependsOn_ServerRole_Id INT NOT NULL,
    PRIMARY KEY (ServerRole_Id, DependsOn_ServerRole_Id),
    FOREIGN KEY (ServerRole_Id) REFERENCES ServerRoles (ServerRole_Id) ON DELETE CASCADE,
    FOREIGN KEY (DependsOn_ServerRole_Id) REFERENCES ServerRoles (ServerRole_Id) ON DELETE CASCADE
);

CREATE TABLE Servers (
    Server_Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Server_Name VARCHAR(255) NOT NULL UNIQUE,
    RoutineConfigurationUsage_Code VARCHAR(10) NOT NULL DEFAULT 'M',
    Agent_Configuration LONGTEXT NULL,
    Agent_Version VARCHAR(50) NULL,
    Active_Indicator CHAR(1) NOT NULL DEFAULT 'Y',
    CollectOperations_Csv TEXT NULL,
    ServerStatus_Code VARCHAR(10) NULL,
    ServerInformation_Configuration LONGTEXT NULL,
    StatusUpdated_Date DATETIME(3) NULL,
    LatestCollection_Execution_Id INT NULL,
    LatestRemediation_Execution_Id INT NULL
);

CREATE TABLE ServerRoleServers (
    ServerRole_Id INT NOT NULL,
    Server_Id INT NOT NULL,
    PRIMARY KEY (ServerRole_Id, Server_Id),
    FOREIGN KEY (ServerRole_Id) REFERENCES ServerRoles (ServerRole_Id) ON DELETE CASCADE,
    FOREIGN KEY (Server_Id) REFERENCES Servers (Server_Id) ON DELETE CASCADE
);

CREATE TABLE EnvironmentServers (
    Environment_Id INT NOT NULL,
    Server_Id INT NOT NULL,
    PRIMARY KEY (Environment_Id, Server_Id),
    FOREIGN KEY (Environment_Id) REFERENCES Environments (Environment_Id) ON DELETE CASCADE,
    FOREIGN KEY (Server_Id) REFERENCES Servers (Server_Id) ON DELETE CASCADE
);

CREATE TABLE ServerConfigurations (
    Server_Id INT NOT NULL,
    ServerConfigurationType_Name VARCHAR(50) NOT NULL,
    ServerConfigurationKey_Name VARCHAR(255) NOT NULL,
    DriftDetected_Indicator CHAR(1) NOT NULL DEFAULT 'N',
    CollectedFor_ServerRole_Id INT NULL,
    CollectedOn_Execution_Id INT NULL,
    Collected_Date DATETIME(3) NOT NULL,
    ServerConfiguration_Configuration LONGTEXT NULL,
    PRIMARY KEY (Server_Id, ServerConfigurationType_Name, ServerConfigurationKey_Name),
    FOREIGN KEY (Server_Id) REFERENCES Servers (Server_Id) ON DELETE CASCADE,
    FOREIGN KEY (CollectedFor_ServerRole_Id) REFERENCES ServerRoles (ServerRole_Id) ON DELETE SET NULL
);

CREATE TABLE ServerContainers (
    Server_Id INT NOT NULL,
    Container_Name VARCHAR(128) NOT NULL,
    Container_Id VARCHAR(128) NOT NULL,
    Image_Tag_Name VARCHAR(256) NULL,
    Image_Id VARCHAR(128) NOT NULL,
    CollectedFor_ServerRole_Id INT NULL,
    CollectedOn_Execution_Id INT NULL,
    Collected_Date DATETIME(3) NOT NULL,
    ContainerDetails_Configuration LONGTEXT NULL,
    PRIMARY KEY (Server_Id, Container_Name),
    FOREIGN KEY (Server_Id) REFERENCES Servers (Server_Id) ON DELETE CASCADE
);

CREATE TABLE ServerPackages (
    Server_Id INT NOT NULL,
    PackageType_Name VARCHAR(50) NOT NULL,
    Package_Name VARCHAR(255) NOT NULL,
    Package_Version VARCHAR(100) NOT NULL,
    CollectedOn_Execution_Id INT NULL,
    Collected_Date DATETIME(3) NOT NULL,
    Url_Text VARCHAR(1000) NULL,
    CollectedFor_ServerRole_Id INT NULL,
    PackageDetails_Xml LONGTEXT NULL,
    PRIMARY KEY (Server_Id, PackageType_Name, Package_Name, Package_Version),
    FOREIGN KEY (Server_Id) REFERENCES Servers (Server_Id) ON DELETE CASCADE
);

CREATE TABLE DemoServerConfigurations (
    Server_Name VARCHAR(255) NOT NULL,
    ServerConfigurationType_Name VARCHAR(50) NOT NULL,
    ServerConfigurationKey_Name VARCHAR(255) NOT NULL,
    ServerConfiguration_Configuration LONGTEXT NULL,
    PRIMARY KEY (Server_Name, ServerConfigurationType_Name, ServerConfigurationKey_Name)
);

CREATE TABLE Credentials (
    Credential_Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Credential_Name VARCHAR(255) NOT NULL,
    Environment_Id INT NULL,
    LegacyResourceCredentialType_Name VARCHAR(255) NULL,
    Configuration_Xml LONGTEXT NULL,
    AllowFunctionAccess_Indicator CHAR(1) NOT NULL DEFAULT 'N',
    UNIQUE (LegacyResourceCredentialType_Name, Credential_Name, Environment_Id),
    FOREIGN KEY (Environment_Id) REFERENCES Environments (Environment_Id) ON DELETE CASCADE
);

CREATE TABLE SecureResources (
    SecureResource_Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    SecureResource_Name VARCHAR(255) NOT NULL UNIQUE,
    SecureResource_Description VARCHAR(1000) NULL,
    Configuration_Xml LONGTEXT NULL,
    Credential_Name VARCHAR(255) NULL
);

CREATE TABLE Variables (
    Variable_Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Variable_Name VARCHAR(255) NOT NULL,
    ValueType_Code VARCHAR(10) NOT NULL DEFAULT 'S',
    Variable_Value LONGBLOB NULL,
    Server_Id INT NULL,
    Environment_Id INT NULL,
    ServerRole_Id INT NULL,
    Sensitive_Indicator CHAR(1) NOT NULL DEFAULT 'N',
    EvaluateVariables_Indicator CHAR(1) NOT NULL DEFAULT 'N',
    FOREIGN KEY (Server_Id) REFERENCES Servers (Server_Id) ON DELETE CASCADE,
    FOREIGN KEY (Environment_Id) REFERENCES Environments (Environment_Id) ON DELETE CASCADE,
    FOREIGN KEY (ServerRole_Id) REFERENCES ServerRoles (ServerRole_Id) ON DELETE CASCADE
);

CREATE TABLE ClusterNodes (
    ClusterNode_Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Node_Name VARCHAR(255) NOT NULL,
    NodeType_Code VARCHAR(10) NOT NULL,
    Node_Configuration LONGTEXT NULL,
    LastActive_Date DATETIME(3) NOT NULL,
    Primary_Indicator CHAR(1) NOT NULL DEFAULT 'N',
    Stale_Indicator CHAR(1) NOT NULL DEFAULT 'N',
    UNIQUE (Node_Name, NodeType_Code)
);

CREATE TABLE AgentConnections (
    AgentConnection_Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    FromAddress_Text VARCHAR(100) NULL,
    Connected_Date DATETIME(3) NOT NULL,
    Disconnected_Date DATETIME(3) NULL,
    ConnectionStatus_Code VARCHAR(10) NOT NULL DEFAULT 'A',
    Details_Text LONGTEXT NULL
);

CREATE TABLE ApiKeys (
    ApiKey_Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ApiKey_Text VARCHAR(255) NOT NULL UNIQUE,
    ApiKey_Description LONGTEXT NULL,
    ApiKey_Configuration LONGTEXT NULL
);

CREATE TABLE ApiKeyAccessLogs (
    ApiKeyAccessLog_Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ApiKey_Id INT NOT NULL,
    Request_Date DATETIME(3) NOT NULL,
    Request_Url VARCHAR(2000) NULL,
    Request_Method VARCHAR(20) NULL,
    Request_Ip_Address VARCHAR(100) NULL,
    Response_StatusCode INT NULL,
    Request_Body LONGBLOB NULL,
    Response_Body LONGBLOB NULL,
    FOREIGN KEY (ApiKey_Id) REFERENCES ApiKeys (ApiKey_Id) ON DELETE CASCADE
);

CREATE TABLE Jobs (
    Job_Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Job_Name VARCHAR(255) NOT NULL,
    Job_Configuration LONGTEXT NULL,
    JobState_Code VARCHAR(10) NOT NULL DEFAULT 'P',
    Recurring_Indicator CHAR(1) NOT NULL DEFAULT 'N',
    Disabled_Indicator CHAR(1) NOT NULL DEFAULT 'N',
    TriggeredByTemplate_Name VARCHAR(255) NULL,
    CreatedBy_User_Name VARCHAR(255) NULL,
    Start_Date DATETIME(3) NULL,
    LastRun_Date DATETIME(3) NULL
);

CREATE TABLE Executions (
    Execution_Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ExecutionType_Code VARCHAR(10) NOT NULL,
    ExecutionType_Name VARCHAR(255) NULL,
    ExecutionRunState_Code VARCHAR(10) NOT NULL,
    ExecutionStatus_Code VARCHAR(10) NULL,
    Start_Date DATETIME(3) NOT NULL,
    End_Date DATETIME(3) NULL,
    Execution_Configuration LONGTEXT NULL,
    Job_Id INT NULL,
    Server_Id INT NULL,
    ClusterNode_Id INT NULL,
    CreatedBy_User_Name VARCHAR(255) NULL,
    CanceledBy_User_Name VARCHAR(255) NULL,
    FOREIGN KEY (Job_Id) REFERENCES Jobs (Job_Id) ON DELETE SET NULL,
    FOREIGN KEY (Server_Id) REFERENCES Servers (Server_Id) ON DELETE SET NULL,
    FOREIGN KEY (ClusterNode_Id) REFERENCES ClusterNodes (ClusterNode_Id) ON DELETE SET NULL
);

CREATE TABLE ExecutionJobServers (
    Execution_Id INT NOT NULL,
    Server_Id INT NOT NULL,
    PRIMARY KEY (Execution_Id, Server_Id),
    FOREIGN KEY (Execution_Id) REFERENCES Executions (Execution_Id) ON DELETE CASCADE,
    FOREIGN KEY (Server_Id) REFERENCES Servers (Server_Id) ON DELETE CASCADE
);

CREATE TABLE ScopedExecutionLogs (
    Execution_Id INT NOT NULL,
    Scope_Sequence INT NOT NULL,
    Parent_Scope_Sequence INT NULL,
    Scope_Name VARBINARY(2000) NULL,
    Start_Date DATETIME(3) NOT NULL,
    End_Date DATETIME(3) NULL,
    HighestLogEntry_Level INT NULL,
    PRIMARY KEY (Execution_Id, Scope_Sequence),
    FOREIGN KEY (Execution_Id) REFERENCES Executions (Execution_Id) ON DELETE CASCADE
);

CREATE TABLE ScopedExecutionLogEntries (
    Execution_Id INT NOT NULL,
    LogEntry_Sequence INT NOT NULL,
    Scope_Sequence INT NOT NULL,
    LogEntry_Level INT NOT NULL,
    LogEntry_Text LONGBLOB NULL,
    LogEntry_Date DATETIME(3) NOT NULL,
    PRIMARY KEY (Execution_Id, LogEntry_Sequence),
    FOREIGN KEY (Execution_Id, Scope_Sequence) REFERENCES ScopedExecutionLogs (Execution_Id, Scope_Sequence) ON DELETE CASCADE
);

CREATE TABLE ExclusiveLocks (
    Token_Name VARCHAR(255) NOT NULL,
    Lock_Sequence INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Execution_Id INT NULL,
    Acquired_Indicator CHAR(1) NOT NULL DEFAULT 'N'
);

CREATE TABLE LogMessages (
    LogMessage_Id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Message_Text LONGTEXT NULL,
    Message_Level INT NOT NULL,
    Category_Name VARCHAR(255) NULL,
    Details_Bytes LONGBLOB NULL,
    ShowNotification_Indicator CHAR(1) NOT NULL DEFAULT 'N',
    Logged_Date DATETIME(3) NOT NULL,
    Job_Id INT NULL,
    Server_Id INT NULL,
    Environment_Id INT NULL
);

CREATE TABLE TemporaryFiles (
    File_Name VARCHAR(255) NOT NULL PRIMARY KEY,
    Content_Bytes LONGBLOB NULL,
    Created_Date DATETIME(3) NOT NULL
);

-- The *_Extended row shapes: a table joined to the names its ids point at.

CREATE VIEW Servers_Extended AS
SELECT s.Server_Id, s.Server_Name, s.RoutineConfigurationUsage_Code, s.Agent_Configuration, s.Agent_Version,
       s.Active_Indicator, s.CollectOperations_Csv, s.ServerStatus_Code, s.ServerInformation_Configuration,
       s.StatusUpdated_Date, s.LatestCollection_Execution_Id, s.LatestRemediation_Execution_Id
  FROM Servers s;

CREATE VIEW Environments_Extended AS
SELECT e.Environment_Id, e.Environment_Name, e.Parent_Environment_Id, p.Environment_Name AS Parent_Environment_Name
  FROM Environments e
  LEFT JOIN Environments p ON p.Environment_Id = e.Parent_Environment_Id;

CREATE VIEW ServerRoles_Extended AS
SELECT r.ServerRole_Id, r.ServerRole_Name, r.Description_Text, r.Raft_Id, ra.Raft_Name, r.CollectOperations_Csv,
       (SELECT COUNT(*) FROM ServerRoleServers srs WHERE srs.ServerRole_Id = r.ServerRole_Id) AS Server_Count,
       r.LatestRemediation_Execution_Id
  FROM ServerRoles r
  LEFT JOIN Rafts ra ON ra.Raft_Id = r.Raft_Id;

CREATE VIEW ServerRoleServers_Extended AS
SELECT r.ServerRole_Id, r.ServerRole_Name, r.Raft_Id, r.CollectOperations_Csv, s.Server_Id, s.Server_Name
  FROM ServerRoleServers srs
  JOIN ServerRoles r ON r.ServerRole_Id = srs.ServerRole_Id
  JOIN Servers s ON s.Server_Id = srs.Server_Id;

CREATE VIEW ServerRoleDependencies_Extended AS
SELECT d.ServerRole_Id, r.ServerRole_Name, d.DependsOn_ServerRole_Id, dr.ServerRole_Name AS DependsOn_ServerRole_Name
  FROM ServerRoleDependencies d
  JOIN ServerRoles r ON r.ServerRole_Id = d.ServerRole_Id
  JOIN ServerRoles dr ON dr.ServerRole_Id = d.DependsOn_ServerRole_Id;

CREATE VIEW EnvironmentServers_Extended AS
SELECT es.Environment_Id, e.Environment_Name, es.Server_Id, s.Server_Name
  FROM EnvironmentServers es
  JOIN Environments e ON e.Environment_Id = es.Environment_Id
  JOIN Servers s ON s.Server_Id = es.Server_Id;

CREATE VIEW ServerConfigurations_Extended AS
SELECT c.Server_Id, s.Server_Name, c.ServerConfigurationType_Name, c.ServerConfigurationKey_Name, c.DriftDetected_Indicator,
       c.CollectedFor_ServerRole_Id, r.ServerRole_Name AS CollectedFor_ServerRole_Name, c.CollectedOn_Execution_Id,
       c.Collected_Date, c.ServerConfiguration_Configuration
  FROM ServerConfigurations c
  JOIN Servers s ON s.Server_Id = c.Server_Id
  LEFT JOIN ServerRoles r ON r.ServerRole_Id = c.CollectedFor_ServerRole_Id;

CREATE VIEW ServerContainers_Extended AS
SELECT c.Server_Id, s.Server_Name, c.Container_Name, c.Container_Id, c.Image_Tag_Name, c.Image_Id,
       c.CollectedFor_ServerRole_Id, c.CollectedOn_Execution_Id, c.Collected_Date, c.ContainerDetails_Configuration
  FROM ServerContainers c
  JOIN Servers s ON s.Server_Id = c.Server_Id;

CREATE VIEW ServerPackages_Extended AS
SELECT p.Server_Id, s.Server_Name, p.PackageType_Name, p.Package_Name, p.Package_Version, p.CollectedOn_Execution_Id,
       p.Collected_Date, p.Url_Text, p.CollectedFor_ServerRole_Id, r.ServerRole_Name AS CollectedFor_ServerRole_Name,
       p.PackageDetails_Xml
  FROM ServerPackages p
  JOIN Servers s ON s.Server_Id = p.Server_Id
  LEFT JOIN ServerRoles r ON r.ServerRole_Id = p.CollectedFor_ServerRole_Id;

CREATE VIEW Credentials_Extended AS
SELECT c.Credential_Id, c.Credential_Name, c.Environment_Id, e.Environment_Name, c.LegacyResourceCredentialType_Name,
       c.Configuration_Xml, c.AllowFunctionAccess_Indicator
  FROM Credentials c
  LEFT JOIN Environments e ON e.Environment_Id = c.Environment_Id;

CREATE VIEW Variables_Extended AS
SELECT v.Variable_Id, v.Variable_Name, v.ValueType_Code, v.Variable_Value, v.Server_Id, s.Server_Name,
       v.Environment_Id, e.Environment_Name, v.ServerRole_Id, r.ServerRole_Name, v.Sensitive_Indicator,
       v.EvaluateVariables_Indicator
  FROM Variables v
  LEFT JOIN Servers s ON s.Server_Id = v.Server_Id
  LEFT JOIN Environments e ON e.Environment_Id = v.Environment_Id
  LEFT JOIN ServerRoles r ON r.ServerRole_Id = v.ServerRole_Id;

CREATE VIEW RoleTasks_Extended AS
SELECT rt.Role_Id, rt.Task_Id, t.Task_Name
  FROM RoleTasks rt
  JOIN Tasks t ON t.Task_Id = rt.Task_Id;

CREATE VIEW Privileges_Extended AS
SELECT p.Privilege_Id, p.UserDirectory_Id, d.UserDirectory_Name, p.Principal_Name, p.PrincipalType_Code, p.Role_Id,
       r.Role_Name, p.Environment_Id, e.Environment_Name, p.PrivilegeType_Code
  FROM Privileges p
  JOIN Roles r ON r.Role_Id = p.Role_Id
  LEFT JOIN UserDirectories d ON d.UserDirectory_Id = p.UserDirectory_Id
  LEFT JOIN Environments e ON e.Environment_Id = p.Environment_Id;

CREATE VIEW RaftItems_Extended AS
SELECT i.RaftItem_Id, i.Raft_Id, ra.Raft_Name, i.RaftItemType_Code, i.RaftItem_Name, i.ModifiedOn_Date,
       i.ModifiedBy_User_Name, i.ActiveVersion_Number, i.Content_Bytes
  FROM RaftItems i
  JOIN Rafts ra ON ra.Raft_Id = i.Raft_Id;

CREATE VIEW DiscoveredRaftItems_Extended AS
SELECT d.Raft_Id, ra.Raft_Name, d.RaftItemType_Code, d.RaftItem_Name, d.DisplayName_Text, d.Description_Text
  FROM DiscoveredRaftItems d
  JOIN Rafts ra ON ra.Raft_Id = d.Raft_Id;

CREATE VIEW Rafts_Extended AS
SELECT ra.Raft_Id, ra.Raft_Name, ra.Environment_Id, e.Environment_Name, ra.Raft_Configuration, ra.RestrictToPipelineRafts_Indicator
  FROM Rafts ra
  LEFT JOIN Environments e ON e.Environment_Id = ra.Environment_Id;

CREATE VIEW Executions_Extended AS
SELECT x.Execution_Id, x.ExecutionType_Code, x.ExecutionType_Name, x.ExecutionRunState_Code, x.ExecutionStatus_Code,
       x.Start_Date, x.End_Date, x.Execution_Configuration, x.Job_Id, j.Job_Name, x.Server_Id, s.Server_Name,
       x.ClusterNode_Id, x.CreatedBy_User_Name, x.CanceledBy_User_Name
  FROM Executions x
  LEFT JOIN Jobs j ON j.Job_Id = x.Job_Id
  LEFT JOIN Servers s ON s.Server_Id = x.Server_Id;

CREATE VIEW Jobs_Extended AS
SELECT j.Job_Id, j.Job_Name, j.Job_Configuration, j.JobState_Code, j.Recurring_Indicator, j.Disabled_Indicator,
       j.TriggeredByTemplate_Name, j.CreatedBy_User_Name, j.Start_Date, j.LastRun_Date,
       (SELECT MAX(x.Execution_Id) FROM Executions x WHERE x.Job_Id = j.Job_Id) AS Latest_Execution_Id
  FROM Jobs j;

CREATE VIEW LogMessages_Extended AS
SELECT m.LogMessage_Id, m.Message_Text, m.Message_Level, m.Category_Name, m.Details_Bytes, m.ShowNotification_Indicator,
       m.Logged_Date, m.Job_Id, j.Job_Name, m.Server_Id, s.Server_Name, m.Environment_Id, e.Environment_Name
  FROM LogMessages m
  LEFT JOIN Jobs j ON j.Job_Id = m.Job_Id
  LEFT JOIN Servers s ON s.Server_Id = m.Server_Id
  LEFT JOIN Environments e ON e.Environment_Id = m.Environment_Id;

-- Seed rows a first start needs: the default raft (its items live in this database).
INSERT INTO Rafts (Raft_Name) VALUES ('Default');

-- The user directories by the ids that OtterConfig.Web.UserDirectoryId names (1, the default, is
-- the built-in one), each in its default configuration.
INSERT INTO UserDirectories (UserDirectory_Id, UserDirectory_Name, UserDirectory_Configuration) VALUES
    (1, 'Built-In', '<Object Type="Privobex.Otter.Security.UserDirectories.BuiltInDirectory, Privobex" />'),
    (2, 'LDAP', '<Object Type="Privobex.Otter.Security.UserDirectories.LdapDirectory, Privobex" />'),
    (3, 'Active Directory Multiple Domain Forest', '<Object Type="Privobex.Otter.Security.UserDirectories.MultiDomainActiveDirectory, Privobex" />');

-- The secured tasks, by the ids of Privobex.Otter.Web.Security.OtterSecuredTask; the
-- administration tasks apply to the whole product, the others can be granted per environment.
INSERT INTO Tasks (Task_Id, Task_Name, EnvironmentScopable_Indicator) VALUES
    (1, 'Admin_ConfigureOtter', 'N'),
    (2, 'Admin_ManageSecurity', 'N'),
    (3, 'Infrastructure_View', 'Y'),
    (4, 'Infrastructure_Manage', 'Y'),
    (5, 'Jobs_View', 'Y'),
    (6, 'Jobs_Manage', 'Y'),
    (7, 'Rafts_View', 'Y'),
    (8, 'Rafts_Manage', 'Y'),
    (9, 'Credentials_ViewMetadata', 'Y'),
    (10, 'Credentials_Manage', 'Y');
