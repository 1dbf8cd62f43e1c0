using System;
using System.Collections.Generic;
using Quadavan.CaseStateApi.Model;
using Quadavan.CaseStateApi.Exceptions;

namespace Quadavan.CaseStateApi.OrderHistory
{
    public static class CaseStateStatusHandler 
    {
        private const int DoctorFacingLevel = 1;
        private const int AggregateLevel = 2;
        private const int DetailLevel = 3;
        private const string OrderCompleteStatusStr = "Order Complete";

        /// <summary>
        /// Builds the tree doctor status -&gt; aggregate status -&gt; detail status. The input must
        /// come ordered by RecordLevel as the query returns it, because parents have to be in the
        /// maps before their children. Without that order, children find no parent and are left out
        /// of the result. Null or empty input gives an empty list.
        /// </summary>
        public static IList<DoctorFacingOrderStatus> ProcessDoctorFacingStatusList(IList<CaseStateHistoryAPI> rawhistoryList)
        {
            //
            // create return object: list of doctor facing status
            //
            IList<DoctorFacingOrderStatus> doctorFacingList = new List<DoctorFacingOrderStatus>();

            if (rawhistoryList != null && rawhistoryList.Count > 0)
            {
                //
                // store current all doctor facing Status objects here
                // and only one ocurrance of doctor status can be here, or else raise exception
                // key: doctor status, vsalue: doctor facing Status
                IDictionary<string, DoctorFacingOrderStatus> mapDoctorfacingStatus = new Dictionary<string, DoctorFacingOrderStatus>();
                //
                // store current aggregate status objects here
                // and only one ocurrance of aggregate status can be here, or else raise exception
                // key: aggregate status, vsalue: aggregate Status
                IDictionary<string, AggregateOrderStatus> mapAggregateStatus = new Dictionary<string, AggregateOrderStatus>();
                //
                // to make sure we can only get the most current doctor facing status at the end
                // we need this variable to store the most current sequence number
                // Time comparing won;t work because different status in same transaction will have same startTime_UTC.
                DoctorFacingOrderStatus latestStatus = new DoctorFacingOrderStatus();
                // -1 is below any sequence number the validator lets through (at least 1), so the
                // first doctor row always replaces it.
                latestStatus.SequenceNumber= -1;
                
                for (int i = 0, curCount = rawhistoryList.Count; i < curCount; i++)
                {
                    var rawhistory = rawhistoryList[i];

                    // RecordLevel 1 is doctor-facing, 2 is aggregate and 3 is detail.
                    if (DoctorFacingLevel.Equals(rawhistory.RecordLevel))
                    {
                        //
                        // Doctor Facing level, add one element to map using doctor Status as key
                        //
                        DoctorFacingOrderStatus facingStatus = new DoctorFacingOrderStatus();
                        facingStatus.SAPOrdernumber = rawhistory.SAPOrderNumber;
                        facingStatus.ClinID = rawhistory.ClinID;
                        facingStatus.Validated = rawhistory.Validated;
                        facingStatus.DoctorFacingStatus = rawhistory.DoctorStatus;
                        //
                        // as per sprecification, only "Order Complete" should have this value
                        //
                        if (OrderCompleteStatusStr.Equals(facingStatus.DoctorFacingStatus))
                        {
                            // Only the "Order Complete" status carries the treatment expiration
                            // date. Every other status leaves it null.
                            facingStatus.TreatmentExpirationDate = rawhistory.EECDDate;
                        }

                        facingStatus.StartTime_UTC = rawhistory.StartTime_UTC;
                        facingStatus.EndTime_UTC = rawhistory.EndTime_UTC;
                        facingStatus.SequenceNumber = rawhistory.SequenceNumber;
                        if (latestStatus.SequenceNumber < facingStatus.SequenceNumber)
                        {
                            latestStatus = facingStatus;
                        }
                        doctorFacingList.Add(facingStatus);
                        // A doctor status may appear only once per order, and a repeat throws. A
                        // null DoctorStatus on a level 1 row makes ContainsKey throw
                        // ArgumentNullException.
                        if (!mapDoctorfacingStatus.ContainsKey(rawhistory.DoctorStatus))
                        {
                            mapDoctorfacingStatus.Add(rawhistory.DoctorStatus, facingStatus);
                        }
                        else
                        {
                            throw new CaseStateApiException("Data Error: found duplicate doctor status in CaseStateHistory view " + rawhistory.DoctorStatus);
                        }
                    }
                    else if (AggregateLevel.Equals(rawhistory.RecordLevel))
                    {
                        AggregateOrderStatus aggregatStatus = new AggregateOrderStatus();
                        aggregatStatus.SAPOrdernumber = rawhistory.SAPOrderNumber;
                        aggregatStatus.AggregateStatus = rawhistory.AggregateStatus;
                        aggregatStatus.StartTime_UTC = rawhistory.StartTime_UTC;
                        aggregatStatus.EndTime_UTC = rawhistory.EndTime_UTC;
                        aggregatStatus.StatusIndicatorOfTimeSpentInCurrentStep = rawhistory.StatusIndicatorOfTimeSpentInCurrentStep;
                        aggregatStatus.StatusIndicatorOfTimeSpentInPreviousQueue = rawhistory.StatusIndicatorOfTimespentInPreviousQueue;
                        aggregatStatus.EndTime_UTC = rawhistory.EndTime_UTC;
                        aggregatStatus.SequenceNumber = rawhistory.SequenceNumber;
                        aggregatStatus.NumberofTimesInOperation = rawhistory.NumberofTimesInOperation;

                        // An aggregate row whose doctor status has no level 1 row still goes into
                        // the aggregate map but is attached nowhere. That row and its details are
                        // then absent from the output.
                        if (mapDoctorfacingStatus.ContainsKey(rawhistory.DoctorStatus))
                        {
                            DoctorFacingOrderStatus doctorstatus = mapDoctorfacingStatus[rawhistory.DoctorStatus];
                            IList<AggregateOrderStatus> aggregateList = doctorstatus.AggregateOrderStatusList;
                            //
                            //if aggregateList is empty or null, then create a new list
                            //
                            if (aggregateList == null || aggregateList.Count == 0)
                            {
                                aggregateList = new List<AggregateOrderStatus>();
                                aggregateList.Add(aggregatStatus);
                                //
                                // set the aggregate list to doctor facing status
                                //
                                doctorstatus.AggregateOrderStatusList = aggregateList;

                            }
                            else
                            {
                                // if not empty or null, just add the one teh list
                                aggregateList.Add(aggregatStatus);
                            }

                        }
                        // Aggregate statuses must be unique across the whole order, not just
                        // within one doctor status, and a repeat throws.
                        if (!mapAggregateStatus.ContainsKey(rawhistory.AggregateStatus))
                        {
                            mapAggregateStatus.Add(rawhistory.AggregateStatus, aggregatStatus);
                        }
                        else
                        {
                            throw new CaseStateApiException("Data Error: found duplicate aggregate status in CaseStateHistory view " + rawhistory.AggregateStatus);
                        }
                    }
                    else if (DetailLevel.Equals(rawhistory.RecordLevel))
                    {
                        CaseStateHistory detailStatus = new CaseStateHistory();
                        detailStatus.SAPOrdernumber = rawhistory.SAPOrderNumber;
                        detailStatus.DetailStatus = rawhistory.DetailStatus;
                        detailStatus.DetailStatusBusinessTranslation = rawhistory.DetailStatusBusinessTranslation;
                        detailStatus.StartTime_UTC = rawhistory.StartTime_UTC;
                        detailStatus.EndTime_UTC = rawhistory.EndTime_UTC;
                        detailStatus.SequenceNumber = rawhistory.SequenceNumber;
                        detailStatus.SourceSystem = rawhistory.SourceSystem;

                        // This repeats the validator's check so the method still rejects a detail
                        // row without an aggregate when called on its own.
                        if (rawhistory.AggregateStatus == null)
                        {
                            throw new CaseStateApiException("Data Error: No aggregate status cooresponding to the detail status "+ rawhistory?.ToString());

                        }

                        // A detail row whose aggregate status was never seen at level 2 is dropped
                        // without error.
                        if (mapAggregateStatus.ContainsKey(rawhistory.AggregateStatus))
                        {
                            AggregateOrderStatus agStatus = mapAggregateStatus[rawhistory.AggregateStatus];
                            IList<CaseStateHistory> detailStatusList = agStatus.CaseStateHistoryList;

                            //
                            // add current detail status to corresponding aggregateStatus
                            //
                            //if detailStatusList is empty or null, then create a new list
                            //
                            if (detailStatusList == null || detailStatusList.Count == 0)
                            {
                                detailStatusList = new List<CaseStateHistory>();
                                detailStatusList.Add(detailStatus);
                                //
                                // set the detail list to aggregate status
                                //
                                agStatus.CaseStateHistoryList = detailStatusList;

                            }
                            else
                            {
                                // if not empty or null, just add the one teh list
                                detailStatusList.Add(detailStatus);
                            }

                        }
                    }
                    else
                    {
                        //
                        // if none of above, raise exception
                        //
                        throw new CaseStateApiException("Data Error: CaseStateHistory view has no record level ");
                    }
                }//end of for loop
                //
                // clean up 
                //
                mapDoctorfacingStatus.Clear();
                mapAggregateStatus.Clear();
            }

            return doctorFacingList;
        }

    }
}
