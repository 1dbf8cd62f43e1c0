-- Order 1001: two doctor statuses, their aggregates and details, and one estimate row.
-- Order 1002: a detail row without StartTime_UTC, which breaks a data rule.
-- Order 1003: one doctor status and two estimate rows.
INSERT INTO dbo.CaseStateHistoryAPI (SAPOrderNumber, ClinID, Validated, DetailStatus, DetailStatusBusinessTranslation, AggregateStatus, DoctorStatus, StartTime_UTC, EndTime_UTC, SequenceNumber, NumberofTimesInOperation, StatusIndicatorOfTimeSpentInCurrentStep, StatusIndicatorOfTimespentInPreviousQueue, RecordLevel, SourceSystem, EECDDate) VALUES
(1001, 'CLIN-7', 1, NULL, NULL, NULL, 'Order Submitted', '2026-03-01 08:00:00', '2026-03-02 09:30:00', 1, 0, 0, 0, 1, 'SAP', '2027-03-01 00:00:00'),
(1001, 'CLIN-7', 1, NULL, NULL, NULL, 'Order Complete', '2026-03-05 10:00:00', NULL, 2, 0, 0, 0, 1, 'SAP', '2027-03-05 00:00:00'),
(1001, 'CLIN-7', 1, NULL, NULL, 'Received', 'Order Submitted', '2026-03-01 08:00:00', '2026-03-02 09:30:00', 1, 1, 2, 3, 2, 'SAP', NULL),
(1001, 'CLIN-7', 1, NULL, NULL, 'Shipped', 'Order Complete', '2026-03-05 10:00:00', NULL, 2, 2, 1, 0, 2, 'SAP', NULL),
(1001, 'CLIN-7', 1, 'Scan received', 'Your scan arrived', 'Received', 'Order Submitted', '2026-03-01 08:00:00', '2026-03-01 12:00:00', 1, 0, 0, 0, 3, 'iTero', NULL),
(1001, 'CLIN-7', 1, 'Label printed', 'Label printed', 'Shipped', 'Order Complete', '2026-03-05 10:00:00', '2026-03-05 11:00:00', 2, 0, 0, 0, 3, 'SAP', NULL),
(1001, 'CLIN-7', 1, 'Box shipped', 'On its way', 'Shipped', 'Order Complete', '2026-03-05 11:00:00', NULL, 3, 0, 0, 0, 3, 'SAP', NULL),
(1002, 'CLIN-8', 0, NULL, NULL, NULL, 'Order Submitted', '2026-04-01 08:00:00', NULL, 1, 0, 0, 0, 1, 'SAP', NULL),
(1002, 'CLIN-8', 0, 'Scan received', 'Your scan arrived', 'Received', 'Order Submitted', NULL, NULL, 2, 0, 0, 0, 3, 'SAP', NULL),
(1003, 'CLIN-9', 1, NULL, NULL, NULL, 'Order Submitted', '2026-05-01 08:00:00', NULL, 1, 0, 0, 0, 1, 'SAP', NULL);
INSERT INTO dbo.CaseStateShipmentsEstimatesAPI (SAPOrdernumber, EstimatedCCAADate_UTC, EstimatedShipmentDate_UTC) VALUES
(1001, '2026-03-03 00:00:00', '2026-03-06 15:30:00'),
(1003, '2026-05-03 00:00:00', NULL),
(1003, '2026-05-04 00:00:00', NULL);
