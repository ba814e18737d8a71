CREATE TABLE mgisDevicePackageDefns (
    DPRItemAutoGUID uniqueidentifier NOT NULL PRIMARY KEY,
    DPRSurveyClass nvarchar(255),
    DPRTargetDevice nvarchar(255),
    DPRTargetUserName nvarchar(255),
    DPRDeviceLocalFolder nvarchar(255),
    DPRDatePopulated datetime,
    DPRDateExtracted datetime
);

CREATE TABLE mgisPackageLayerDefns (
    DLDItemAutoGUID uniqueidentifier NOT NULL PRIMARY KEY,
    DLDPackageGUID uniqueidentifier,
    DLDObjectGeomType nvarchar(50),
    DLDObjectDisplayStyle nvarchar(50),
    DLDObjectDisplayColor nvarchar(50)
);

CREATE TABLE mgisLayerFormDefns (
    DFDFormAutoGuid uniqueidentifier NOT NULL PRIMARY KEY,
    DFDParentLayerGUID uniqueidentifier,
    DFDLayerClass nvarchar(255),
    DFDFormIsPrimary bit,
    DFDSchemaSourceData ntext,
    DFDSchemaAttributeDefns ntext
);

CREATE TABLE mgisFormColumnDefns (
    DCDParameterGUID uniqueidentifier NOT NULL,
    DCDParentFormGUID uniqueidentifier,
    DCDColumnName nvarchar(255),
    DCDColumnCaption nvarchar(255),
    DCDParameterDataType nvarchar(50),
    DCDTextMaxLength int,
    DCDParameterPickList uniqueidentifier,
    DCDValueIsPrimary bit,
    DCDValueIsSecondary bit,
    DCDValueIsMandatory bit,
    DCDValueIsReadOnly bit,
    DCDValueIsRepeated bit,
    DCDValueIsIdentifier bit,
    DCDValueIsCoordinate bit,
    IsPrimaryRecordIdentifier bit
);

CREATE TABLE mgisDevicePickListDefns (
    DPLItemAutoGUID uniqueidentifier NOT NULL PRIMARY KEY,
    DPLPickListGUID uniqueidentifier,
    DPLParentGUID uniqueidentifier,
    DPLItemValue int,
    DPLItemCaption nvarchar(255)
);

CREATE TABLE mgisDeviceDataReturns (
    DDRItemID int,
    DDRSourcePackageGUID uniqueidentifier,
    DDRFormGUID uniqueidentifier,
    DDRParameterTypeGUID uniqueidentifier,
    DDRSourceParentGUID uniqueidentifier,
    DDRFormRecordGUID uniqueidentifier,
    DDRUpdateAction nvarchar(1),
    DDRValueGUID uniqueidentifier,
    DDRValueInteger int,
    DDRValueInt int,
    DDRValueText nvarchar(512),
    DDRValueDecimal decimal(18, 6),
    DDRValueDbl float,
    DDRValueBLOB image,
    DDRValueTextLong ntext,
    DDRValueDate datetime,
    DDRValueCoordinate ntext,
    DDREditDate datetime,
    DDREditUser nvarchar(255),
    DDRItemAutoGUID uniqueidentifier
);
