/*
 * Holds a grid's data, both as a DataTable in dtGrid and as any IList in IListData.
 */
using CPF;
using CPF.Controls;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace LRCJQ
{
    public class GridDataModel:CpfObject
    {
        public DataTable dtGrid;
        public IList IListData { get; set; }
    }



}
