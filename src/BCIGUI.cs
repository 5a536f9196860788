/*
 * Declares two internal enumerations, one of four data kinds and one of operator codes, each
 * ending in a count member.
 */
using System;
using System.Net.Sockets;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace SimileWorkbench
{
    internal enum DataTypes
    {
        Integer = 0,
        Double,
        Boolean,
        String,
        NUM_DATA_TYPES
    }


    internal enum OPERATORS
    {
        /// <summary>
        /// NONE is -1, so AND starts at 0 and NUM_OPERATORS equals 10, the number of real
        /// operators.
        /// </summary>
        NONE = -1,
        AND,
        OR,
        LESS_THAN,
        GREATER_THAN,
        LESS_THAN_OR_EQUAL_TO,
        GREATER_THAN_OR_EQUAL_TO,
        EQUAL_TO,
        NOT_EQUAL_TO,
        STR_EQUAL_TO,
        STR_NOT_EQUAL_TO,
        NUM_OPERATORS
    }

}
