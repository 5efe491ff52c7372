/*
 * Captures the 2D start point, end point and object id of a polyline, so endpoints can be compared
 * without reopening the entity. It also tests whether two such records share an endpoint within a
 * tolerance.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ClipperLib;

using DoublePoint = ClipperLib.DoublePoint;
using Mat2d = ZwSoft.ZwCAD.Geometry.Matrix2d;
using ZCADApp = ZwSoft.ZwCAD.ApplicationServices;   // Reikia del tada, kad butu nuoroda i Aplikacija
using ZCAD = ZwSoft.ZwCAD.ApplicationServices.Application;
using ZCADRun = ZwSoft.ZwCAD.Runtime;

namespace SkaiTopas
{
	public struct StartEndPoints
	{
		public StartEndPoints(Polyline pline)
		{
			StartPoint = pline.StartPoint.ToPoint2d();
			EndPoint = pline.EndPoint.ToPoint2d();
			PlineObjectId = pline.ObjectId;
		}

		public ZwSoft.ZwCAD.Geometry.Point2d StartPoint
		{
			get;
			set;
		}


		public ZwSoft.ZwCAD.Geometry.Point2d EndPoint
		{
			get;
			set;
		}
		public ZwSoft.ZwCAD.DatabaseServices.ObjectId PlineObjectId
		{
			get;
			set;
		}

		/// <summary>
		/// Sets NotJoined to true when any endpoint of this record lies within tol of either
		/// endpoint of sep, and writes the matching endpoint of this record to jp. The pairs are
		/// checked in the order start–start, start–end, end–start, end–end, and the first hit wins.
		/// Example: with tol 0.01, a start at (0,0) and sep's end at (0.005,0), jp becomes (0,0)
		/// and NotJoined becomes true. With no hit, NotJoined becomes false and jp is left
		/// unchanged.
		/// </summary>
		public void NotJoinedPoint(StartEndPoints sep, double tol, ref ZwSoft.ZwCAD.Geometry.Point2d jp, ref bool NotJoined)
		{
			NotJoined = true;
			if (this.StartPoint.GetDistanceTo(sep.StartPoint) <= tol) { jp = this.StartPoint; return; }
			if (this.StartPoint.GetDistanceTo(sep.EndPoint) <= tol) { jp = this.StartPoint; return; }
			if (this.EndPoint.GetDistanceTo(sep.StartPoint) <= tol) { jp = this.EndPoint; return; }
			if (this.EndPoint.GetDistanceTo(sep.EndPoint) <= tol) { jp = this.EndPoint; return; }
			NotJoined = false;
		}
	}
}
