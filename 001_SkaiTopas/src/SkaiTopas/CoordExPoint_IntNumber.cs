/*
 * Holds one extracted point as plain data: an integer number, a 3D AutoCAD position, and code,
 * type and station strings, all set together by the constructor and still writable afterwards.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;

namespace SkaiTopas
{
    public class CoordExPoint_IntNumber
    {
        public int Number { get; set; }
        public Point3d Position { get; set; }
        public string Code { get; set; }
        public string Type { get; set; }
        public string Station { get; set; }

        public CoordExPoint_IntNumber(int number, Point3d position, string code, string type, string station)
        {
            this.Number = number;
            this.Position = position;
            this.Code = code;
            this.Type = type;
            this.Station = station;
        }
    }
}
