-- The columns of the two views that CaseStateOrderHistoryQueryFactory reads, as plain tables.
CREATE TABLE dbo.CaseStateHistoryAPI (
    SAPOrderNumber BIGINT NOT NULL,
    ClinID NVARCHAR(50) NULL,
    Validated INT NOT NULL,
    DetailStatus NVARCHAR(100) NULL,
    DetailStatusBusinessTranslation NVARCHAR(200) NULL,
    AggregateStatus NVARCHAR(100) NULL,
    DoctorStatus NVARCHAR(100) NULL,
    StartTime_UTC DATETIME NULL,
    EndTime_UTC DATETIME NULL,
    SequenceNumber INT NOT NULL,
    NumberofTimesInOperation INT NOT NULL,
    StatusIndicatorOfTimeSpentInCurrentStep INT NOT NULL,
    StatusIndicatorOfTimespentInPreviousQueue INT NOT NULL,
    RecordLevel INT NOT NULL,
    SourceSystem NVARCHAR(50) NULL,
    EECDDate DATETIME NULL
);
CREATE TABLE dbo.CaseStateShipmentsEstimatesAPI (
    SAPOrdernumber BIGINT NOT NULL,
    EstimatedCCAADate_UTC DATETIME NULL,
    EstimatedShipmentDate_UTC DATETIME NULL
);
