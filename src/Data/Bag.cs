/*
 * Saved bag state: owned items, unlocked 3D item ids and the lottery start time. ToDataSteam
 * writes it to a byte stream and hex-encodes the buffer. ToStruct reads raw bytes through
 * ToStructReader, which must consume fields in exactly the writer's order: item count and items,
 * unlock count and ids, then the long timestamp.
 */
using System;
using System.Collections.Generic;


namespace Data
{
    [Serializable]
    public class Bag
    {
        public List<BagItem> items;
        public List<int> item3dUnlock;
        public long lotteryTimeStart;

        public Bag()
        {

        }

        public void ToDataSteam( ref string result )
        {
            LanraRel.ByteStreamWriter bs = new LanraRel.ByteStreamWriter();
            ToDataSteamWriter( ref bs );
            result = Utility.ToHexString( bs.GetBuffer() );
            bs.Dispose();
        }

        public void ToStruct( byte[] data )
        {
            LanraRel.ByteStreamReader bs = new LanraRel.ByteStreamReader( data );
            ToStructReader( ref bs );
            bs.Dispose();
        }

        public void ToDataSteamWriter( ref LanraRel.ByteStreamWriter bsw )
        {
            // Counts go out as 16-bit shorts ahead of each list.
            bsw.WriteShort( ( short )items.Count );
            for ( int i = 0; i < items.Count; ++i )
            {
                items[i].ToDataSteamWriter( ref bsw );
            }
            bsw.WriteShort( ( short )item3dUnlock.Count );
            for ( int i = 0; i < item3dUnlock.Count; ++i )
            {
                bsw.WriteInt( item3dUnlock[i] );
            }
            bsw.WriteLong( lotteryTimeStart );
        }

        public void ToStructReader( ref LanraRel.ByteStreamReader bsr )
        {
            short itemCount = bsr.ReadShort();
            // Reading replaces both lists with new ones rather than appending.
            items = new List<BagItem>( ( int )itemCount );
            for ( int i = 0; i < itemCount; ++i )
            {
                BagItem item = new BagItem();
                item.ToStructReader( ref bsr );
                items.Add( item );
            }
            short unlockCount = bsr.ReadShort();
            item3dUnlock = new List<int>( ( int )unlockCount );
            for ( int i = 0; i < unlockCount; ++i )
            {
                item3dUnlock.Add( bsr.ReadInt() );
            }
            lotteryTimeStart = bsr.ReadLong();
        }
    }
}
