-- Schema of a new SQLite database (hibernate.cfg with NHibernate.Driver.SQLite20Driver): the tables of the
-- NHibernate mappings (066), the quality check summary view, and the Configuration and ProvisioningJob tables
-- that the provisioning repositories read and write with plain SQL. CompactDatabaseManagement.CreateDatabase runs
-- it statement by statement: each statement ends at the line of the separator.
create table FenterixDevice (
    DeviceId  integer primary key autoincrement,
    Guid BLOB,
    DeviceUid TEXT,
    DeviceType TEXT,
    IsDeleted INTEGER not null,
    IsActive INTEGER not null,
    DeletionDate TEXT,
    Name TEXT,
    Location TEXT
)
--#NEXTSTATEMENT#
create table FenterixUser (
    UserId  integer primary key autoincrement,
    Guid BLOB not null,
    Degree TEXT,
    FirstName TEXT,
    LastName TEXT,
    IsActive INTEGER,
    IsDeleted INTEGER not null,
    DeletionDate TEXT,
    Password TEXT,
    IsVisible INTEGER not null
)
--#NEXTSTATEMENT#
create table FenterixUserRole (
    UserId INTEGER not null,
    RoleId INTEGER not null,
    constraint FK_267A4430 foreign key (RoleId) references Role,
    constraint FK_8A851234 foreign key (UserId) references FenterixUser
)
--#NEXTSTATEMENT#
create table Finding (
    Id  integer primary key autoincrement,
    Guid BLOB not null,
    AnatomicRegions TEXT,
    CreationTimeStamp TEXT,
    Description TEXT,
    Title TEXT,
    AssociatedMediaId INTEGER,
    PatientId INTEGER,
    ResponsibleDoctorId INTEGER,
    IsDeleted INTEGER not null,
    DeletionDate TEXT,
    ImageFilePath TEXT
)
--#NEXTSTATEMENT#
create table FenterixHardwareComponent (
    HardwareComponentId  integer primary key autoincrement,
    Guid BLOB,
    Name TEXT,
    SerialNumber TEXT,
    ComponentType TEXT,
    IsDeleted INTEGER not null,
    IsActive INTEGER not null,
    DeletionDate TEXT
)
--#NEXTSTATEMENT#
create table HardwareSetHardwareComponent (
    HardwareSetId INTEGER not null,
    HardwareComponentId INTEGER not null,
    primary key (HardwareSetId, HardwareComponentId),
    constraint FK_637E3557 foreign key (HardwareSetId) references FenterixHardwareSet,
    constraint FK_E0A4C503 foreign key (HardwareComponentId) references FenterixHardwareComponent
)
--#NEXTSTATEMENT#
create table FenterixHardwareSet (
    HardwareSetId  integer primary key autoincrement,
    Guid BLOB,
    Name TEXT,
    IsDeleted INTEGER not null,
    IsActive INTEGER not null,
    DeletionDate TEXT,
    HardwareSetType INTEGER,
    HardwareSetUId TEXT not null,
    DeviceId INTEGER,
    constraint FK_E7167D4D foreign key (DeviceId) references FenterixDevice
)
--#NEXTSTATEMENT#
create table MediaBaseDescriptorLocalization (
    Id  integer primary key autoincrement,
    MediaDescriptorId INTEGER not null,
    CultureCode TEXT,
    ShortName TEXT,
    VerboseName TEXT,
    IsDeleted INTEGER not null,
    DeletionDate TEXT,
    constraint FK_7A757913 foreign key (MediaDescriptorId) references MediaBaseDescriptor
)
--#NEXTSTATEMENT#
create table MediaBaseDescriptor (
    MediaBaseDescriptorId  integer primary key autoincrement,
    MediaCategory TEXT not null,
    ClassicTakeType TEXT,
    Classification TEXT,
    IconUri TEXT,
    IsDisplayable INTEGER not null,
    IsXRay INTEGER not null,
    LogicalName TEXT not null unique,
    IsDeleted INTEGER not null,
    DeletionDate TEXT,
    DefaultAnatomicRegions TEXT
)
--#NEXTSTATEMENT#
create table MediaBase (
    MediaBaseId  integer primary key autoincrement,
    AnatomicRegions TEXT,
    PatientId INTEGER,
    ParentGuid BLOB,
    RootNode BLOB not null,
    Guid BLOB not null,
    OrderId INTEGER,
    Name TEXT,
    WasCreatedOnSite INTEGER,
    CreationDate TEXT not null,
    InsertionDate TEXT not null,
    LatestUseDate TEXT,
    MediaFile TEXT,
    FileType TEXT,
    PreviewFilePath TEXT,
    MediaHash TEXT,
    IsInitial INTEGER not null,
    OutsourcedDate TEXT,
    InsourcedDate TEXT,
    OutsourcedFile TEXT,
    OutsourcedLocation TEXT,
    OutsourcingType TEXT,
    OutsourcingVolume TEXT,
    IsDeleted INTEGER not null,
    IsHidden INTEGER not null,
    DeletionDate TEXT,
    Vendor TEXT,
    MediaBaseDescriptorId INTEGER,
    constraint FK_6C6F816A foreign key (MediaBaseDescriptorId) references MediaBaseDescriptor
)
--#NEXTSTATEMENT#
create table MediaBaseQualityCheck (
    QualityCheckId INTEGER not null,
    MediaBaseId INTEGER not null,
    primary key (QualityCheckId, MediaBaseId),
    constraint FK_D750CC3E foreign key (MediaBaseId) references MediaBase,
    constraint FK_2DA7F485 foreign key (QualityCheckId) references FenterixQualityCheck
)
--#NEXTSTATEMENT#
create table MediaFrame (
    MediaFrameId  integer primary key autoincrement,
    Guid BLOB,
    Title TEXT,
    FrameTypeQualifiedName TEXT,
    MediaBaseGuid BLOB,
    IsDeleted INTEGER not null,
    DeletionDate TEXT,
    MediaWorkspaceId INTEGER,
    constraint FK_883D8B96 foreign key (MediaWorkspaceId) references MediaWorkspace
)
--#NEXTSTATEMENT#
create table MediaSession (
    MediaSessionId  integer primary key autoincrement,
    Guid BLOB not null,
    Title TEXT,
    PatientGuid BLOB,
    PreviewFile TEXT,
    CreationTimeStamp TEXT,
    LastModified TEXT,
    RecentListDate TEXT,
    IsDeleted INTEGER not null,
    DeletionDate TEXT,
    CurrentMediaWorkspaceGuid BLOB
)
--#NEXTSTATEMENT#
create table MediaWorkspace (
    MediaWorkspaceId  integer primary key autoincrement,
    Guid BLOB,
    Title TEXT,
    CreationTimeStamp TEXT,
    LastModified TEXT,
    WorkspaceType TEXT not null,
    IsDeleted INTEGER not null,
    DeletionDate TEXT,
    MediaSessionId INTEGER,
    constraint FK_EBAD7112 foreign key (MediaSessionId) references MediaSession
)
--#NEXTSTATEMENT#
create table FenterixOrder (
    OrderId  integer primary key autoincrement,
    Guid BLOB not null,
    AnatomicRegions TEXT,
    Reason TEXT,
    PatientGuid BLOB not null,
    PatientFirstName TEXT,
    PatientLastName TEXT,
    PatientSex TEXT,
    PatientBirthday TEXT,
    IsPatientPregnant INTEGER,
    WeekOfPregnancy INTEGER,
    ExternalOrderId INTEGER,
    ExternalAccessionNumber TEXT,
    OrderState TEXT not null,
    ScanMode TEXT not null,
    ExecutionMode TEXT,
    RequestingStation TEXT,
    CreationTimeStamp TEXT not null,
    PatientId INTEGER not null,
    IsDeleted INTEGER not null,
    DeletionDate TEXT,
    Parent BLOB,
    IndicatingDoctor INTEGER,
    RadiologyTech INTEGER,
    MediaBaseDescriptorId INTEGER,
    constraint FK_59A4C16B foreign key (IndicatingDoctor) references FenterixUser,
    constraint FK_284E0385 foreign key (RadiologyTech) references FenterixUser,
    constraint FK_475E422C foreign key (MediaBaseDescriptorId) references MediaBaseDescriptor
)
--#NEXTSTATEMENT#
create table Patient (
    PatientId  integer primary key autoincrement,
    Guid BLOB not null,
    FirstName TEXT not null,
    LastName TEXT not null,
    Sex TEXT not null,
    Birthday TEXT,
    EntryDate TEXT not null,
    SocialInsuranceNo TEXT,
    LastDisplayed TEXT,
    DoctorId INTEGER,
    Birthplace TEXT,
    IsDeleted INTEGER not null,
    DeletionDate TEXT,
    CardId TEXT,
    IsCardIdExternal INTEGER default 0  not null,
    EntityModified TEXT,
    PatientModified TEXT,
    PicturePath TEXT
)
--#NEXTSTATEMENT#
create table FenterixQualityCheck (
    QualityCheckId  integer primary key autoincrement,
    Guid BLOB,
    CreationDate TEXT not null,
    Description TEXT not null,
    IsDeleted INTEGER not null,
    DeletionDate TEXT,
    Interval INTEGER,
    Comment TEXT,
    HardwareSetId INTEGER,
    AcceptanceQualityCheckId INTEGER,
    StandardId INTEGER,
    constraint FK_147D9FDE foreign key (HardwareSetId) references FenterixHardwareSet,
    constraint FK_1E474EDF foreign key (AcceptanceQualityCheckId) references FenterixQualityCheck,
    constraint FK_CA2C2B8E foreign key (StandardId) references FenterixQualityCheckStandard
)
--#NEXTSTATEMENT#
create table FenterixQualityCheckStandard (
    StandardId  integer primary key autoincrement,
    Guid BLOB not null,
    Name TEXT not null,
    IsActive INTEGER not null,
    IsDeleted INTEGER not null,
    DeletionDate TEXT
)
--#NEXTSTATEMENT#
create table Role (
    RoleId  integer primary key autoincrement,
    Guid BLOB,
    RoleName TEXT,
    IsDeleted INTEGER not null,
    DeletionDate TEXT,
    IsVisible INTEGER not null
)
--#NEXTSTATEMENT#
create index Patient_CardId on Patient (CardId)

--#NEXTSTATEMENT#
create view FenterixQualityCheckSummaryView as
select qc.QualityCheckId, qc.Guid, qc.CreationDate, qc.Description, qc.IsDeleted, qc.Interval,
    acceptance.Guid as AcceptanceQualityCheckGuid, (qc.HardwareSetId is not null) as IsAcceptance, qc.Comment,
    hardwareSet.Guid as HardwareSetGuid, hardwareSet.Name as HardwareSetName, device.Guid as DeviceGuid,
    hardwareSet.HardwareSetType, device.Name as DeviceName, device.Location as DeviceLocation,
    standard.Guid as StandardGuid, standard.Name as StandardName
from FenterixQualityCheck qc
    left join FenterixQualityCheck acceptance on acceptance.QualityCheckId = qc.AcceptanceQualityCheckId
    left join FenterixHardwareSet hardwareSet on hardwareSet.HardwareSetId = qc.HardwareSetId
    left join FenterixDevice device on device.DeviceId = hardwareSet.DeviceId
    left join FenterixQualityCheckStandard standard on standard.StandardId = qc.StandardId
--#NEXTSTATEMENT#
create table Configuration (
    ConfigGroupKey INT not null,
    ConfigKey NVARCHAR(255) not null,
    ConfigValue NVARCHAR(4000),
    primary key (ConfigGroupKey, ConfigKey)
)
--#NEXTSTATEMENT#
create table ProvisioningJob (
    Id UNIQUEIDENTIFIER not null primary key,
    PackageId UNIQUEIDENTIFIER not null,
    Package NVARCHAR(255),
    VersionId UNIQUEIDENTIFIER not null,
    Version NVARCHAR(255),
    Tenant NVARCHAR(255),
    StartedAt DATETIME not null,
    IsContinuation BIT not null,
    JobType INT not null,
    TargetType INT not null,
    Target NVARCHAR(255) not null,
    JobStatus INT not null,
    DbServer NVARCHAR(255),
    DbSqlServerInstance NVARCHAR(255),
    DbPort INT,
    DbSqlServerAuthenticationMode INT,
    DbSqlServerNetworkProtocol INT,
    DbSqlServerBrowserIsActive BIT,
    DbSqlServerAdminUser NVARCHAR(255),
    DbSqlServerAdminPassword NVARCHAR(4000),
    DbSqlServerStandardUser NVARCHAR(255),
    DbSqlServerStandardPassword NVARCHAR(4000),
    DbSqlServerIsIntegratedSecurityAvailable BIT not null,
    DbSqlServerSeedUser NVARCHAR(255),
    DbSqlServerSeedPassword NVARCHAR(4000),
    DbSqlServerWindowsAdmins NVARCHAR(4000),
    DbSqlServerWindowsStandardUsers NVARCHAR(4000),
    DbBackupShare NVARCHAR(255),
    DbBackupTime DATETIME,
    DbBackupIntervallHours INT,
    DbBackupRetentionDays INT,
    ServiceHostType INT,
    ServiceUriHostName NVARCHAR(255),
    ServiceUriScheme NVARCHAR(255),
    ServiceUriPort INT,
    ServiceUriSslPort INT,
    AppServiceUriSslPort INT,
    SecuredDataServicesPort INT not null,
    HighSecuredAppServicesPort INT not null,
    RabbitMqServicePort INT not null,
    RabbitMqServerName NVARCHAR(255),
    ServiceUriHostHeader NVARCHAR(255),
    ServiceUriRootPath NVARCHAR(255),
    WindowsServiceUserType INT,
    WindowsServiceUserName NVARCHAR(255),
    WindowsServicePassword NVARCHAR(4000),
    PdataPath NVARCHAR(255),
    PdataShareIsOnNas BIT,
    PdataShareUsers NVARCHAR(4000),
    DeploymentPath NVARCHAR(255),
    DeploymentShareIsOnNas BIT,
    DeploymentShareUsers NVARCHAR(4000),
    GlobalConfigurationMigrationStatus INT not null,
    PluginConfigurationMigrationStatus INT not null,
    StationConfigurationMigrationStatus INT not null
)
--#NEXTSTATEMENT#
-- The user roles (RoleNames) and the administrator whose password the password tool sets (S4AdminUserPasswordHandler.S4AdminGuid).
insert into Role (Guid, RoleName, IsDeleted, IsVisible) values
    (randomblob(16), 'Doctor', 0, 1), (randomblob(16), 'DentalAssistant', 0, 1), (randomblob(16), 'RadiologyTech', 0, 1), (randomblob(16), 'Administrator', 0, 1)
--#NEXTSTATEMENT#
insert into FenterixUser (Guid, LastName, IsActive, IsDeleted, IsVisible) values (X'DECD0C975227A84FB5A10240D98CCF8D', 'Administrator', 1, 0, 1)
--#NEXTSTATEMENT#
insert into FenterixUserRole (UserId, RoleId) select UserId, RoleId from FenterixUser, Role where RoleName = 'Administrator'
