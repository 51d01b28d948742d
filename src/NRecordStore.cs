/*
 * Gives a record-store interface that keeps no records. Every openRecordStore overload returns one
 * shared instance, created on the first call. Write and delete methods do nothing, and reads
 * return fixed values: 0, a new 10-element array, the name "NRecordStore" or version 1.
 */
using System;

namespace Castlevania_OoS
{
    public class NRecordStore
    {
        public static NRecordStore _RecordStore;

        public NRecordStore()
        {
        }
        /// <summary>
        /// storeName and bOpenFlag do not affect the result; every name gets the same instance.
        /// </summary>
        public static NRecordStore openRecordStore(String storeName, bool bOpenFlag)
        {
            if (_RecordStore == null)
            {
                _RecordStore = new NRecordStore();
            }
            return _RecordStore;
        }
        public int addRecord(sbyte[] data, int offset,int numBytes) 
        {
            return 0;
        }
        public void closeRecordStore()
        {
        }
        public void deleteRecord(int recordId)
        {
        }
        public static void deleteRecordStore(String recordStoreName) 
        {
        }
        public long getLastModified()
        {
            return 0;
        }
        public String getName()
        {
            return "NRecordStore";
        }
        public int getNextRecordID()
        {
            return 0;
        }
        public int getNumRecords()
        {
            return 0;
        }
        /// <summary>
        /// Returns a new zero-filled 10-element array whatever the recordId.
        /// </summary>
        public sbyte[] getRecord(int recordId) 
        {
            return new sbyte[10];
        }
        public int getRecord(int recordId, byte[] buffer, int offset) 
        {
            return 0;
        }
        public int getRecordSize(int recordId) 
        {
            return 0;
        }
        public int getSize() 
        {
            return 0;
        }
        public int getSizeAvailable() 
        {
            return 0;
        }
        public int getVersion() 
        {
            return 1;
        }
        /// <summary>
        /// Returns a 10-element array whose entries are all null.
        /// </summary>
        public static String[] listRecordStores() 
        {
            return new String[10];
        }
        /// <summary>
        /// Both wider overloads forward to the two-argument form and drop their extra arguments.
        /// </summary>
        public static NRecordStore openRecordStore(String recordStoreName, bool createIfNecessary, int authmode, bool writable)
        {
            return openRecordStore(recordStoreName, createIfNecessary);
        }
        public static NRecordStore openRecordStore(String recordStoreName, String vendorName, String suiteName)
        {
            return openRecordStore(recordStoreName, false);
        }
        public void setMode(int authmode,bool writable)
        {
        }
        public void setRecord(int recordId, sbyte[] newData, int offset, int numBytes)
        {
        }
    }
}
