/*
 * Holds an immutable axis-aligned box as its minimum corner plus non-negative side lengths, and
 * works out bounds, centre, area and volume on every read. The public constructor and both factory
 * methods turn negative or swapped input into that form. The private constructor stores values as
 * given and is reached only with sides already non-negative. Encapsulate returns a new box instead
 * of changing this one.
 */
using System;
using UnityEngine;

namespace Utility
{
    /// <summary>
    /// 不可变立方体
    /// </summary>
    public readonly struct Cuboid : IEquatable<Cuboid>
    {
        /// <summary>
        /// 零立方体，位置和边长皆为 0 的立方体
        /// </summary>
        public static readonly Cuboid Zero = new Cuboid(Vector3.zero, Vector3.zero);

        /// <summary>
        /// 单位立方体，位置坐标为 0，边长为 1
        /// </summary>
        public static readonly Cuboid UnitCuboid = new Cuboid(Vector3.zero, Vector3.one);


        /// <summary>
        /// Each axis is sorted on its own, so corners (2, 0, 5) and (1, 3, 4) give Position (1, 0,
        /// 4) and Sides (1, 3, 1).
        /// </summary>
        public static Cuboid NewByMinMax(Vector3 min, Vector3 max)
        {
            var xMin = min.x < max.x ? min.x : max.x;
            var xMax = min.x > max.x ? min.x : max.x;
            var yMin = min.y < max.y ? min.y : max.y;
            var yMax = min.y > max.y ? min.y : max.y;
            var zMin = min.z < max.z ? min.z : max.z;
            var zMax = min.z > max.z ? min.z : max.z;
            var position = new Vector3(xMin, yMin, zMin);
            var diff = new Vector3(xMax - xMin, yMax - yMin, zMax - zMin);

            return new Cuboid(true, position, diff);
        }

        /// <summary>
        /// Half of each side, after Abs, is taken off the centre: a zero centre with sides (2, 4,
        /// 6) gives Position (-1, -2, -3).
        /// </summary>
        public static Cuboid NewByCenterSide(Vector3 center, Vector3 sides)
        {
            sides = sides.Abs();
            return new Cuboid(true, center - sides * 0.5f, sides);
        }

        #region Data

        /// <summary>
        /// minXminYminZ
        /// </summary>
        public Vector3 Position { get; }

        /// <summary>
        /// xyz
        /// </summary>
        public Vector3 Sides { get; }

        public Vector3 Center => Position + Sides * 0.5f;

        public float SideX => Sides.x;
        public float SideY => Sides.y;
        public float SideZ => Sides.z;

        public float XMin => Position.x;
        public float YMin => Position.y;
        public float ZMin => Position.z;

        public float XMax => Position.x + Sides.x;
        public float YMax => Position.y + Sides.y;
        public float ZMax => Position.z + Sides.z;

        public float XCenter => Position.x + Sides.x * 0.5f;
        public float YCenter => Position.y + Sides.y * 0.5f;
        public float ZCenter => Position.z + Sides.z * 0.5f;

        /// <summary>
        /// Sides (1, 2, 3) give an area of 2 × (2 + 6 + 3) = 22 and a volume of 6.
        /// </summary>
        public float SurfaceArea => 2 * (SideX * SideY + SideY * SideZ + SideZ * SideX);
        public float Volume => SideX * SideY * SideZ;

        #endregion

        #region Constructor

        /// <summary>
        /// 直接使用点阵信息进行构造，不处理边长符号，调用方需保证边长皆为非负数
        /// </summary>
        private Cuboid(bool internalFlag, Vector3 position, Vector3 sides)
        {
            Position = position;
            Sides = sides;
        }

        /// <summary>
        /// 通过位置构造立方体，边长为负数会调整位置
        /// </summary>
        public Cuboid(Vector3 position, Vector3 sides)
        {
            // A negative side counts backwards from the position: position.x 5 with sides.x -2
            // gives Position.x 3, so the box still spans 3 to 5.
            var positionX = sides.x < 0 ? position.x + sides.x : position.x;
            var positionY = sides.y < 0 ? position.y + sides.y : position.y;
            var positionZ = sides.z < 0 ? position.z + sides.z : position.z;
            
            Position = new Vector3(positionX, positionY, positionZ);
            Sides = sides.Abs();
        }

        public Cuboid(float side) : this(Vector3.zero, new Vector3(side, side, side))
        {
        }

        #endregion

        /// <summary>
        /// Bounds are inclusive, so a point on a face, edge or corner counts as inside.
        /// </summary>
        public bool Contains(Vector3 point)
        {
            return XMin <= point.x && point.x <= XMax && YMin <= point.y && point.y <= YMax
                   && ZMin <= point.z && point.z <= ZMax;
        }

        public bool Contains(Cuboid cuboid)
        {
            return XMin <= cuboid.XMin && cuboid.XMax <= XMax && YMin <= cuboid.YMin &&
                   cuboid.YMax <= YMax && ZMin <= cuboid.ZMin && cuboid.ZMax <= ZMax;
        }

        /// <summary>
        /// The unit cuboid with point (2, -1, 0.5) becomes Position (0, -1, 0) and Sides (2, 2, 1);
        /// each max is at least its min, so no sign handling is needed.
        /// </summary>
        public Cuboid Encapsulate(Vector3 point)
        {
            var xMin = Math.Min(point.x, XMin);
            var yMin = Math.Min(point.y, YMin);
            var zMin = Math.Min(point.z, ZMin);
            var xMax = Math.Max(point.x, XMax);
            var yMax = Math.Max(point.y, YMax);
            var zMax = Math.Max(point.z, ZMax);

            var pos = new Vector3(xMin, yMin, zMin);
            var max = new Vector3(xMax, yMax, zMax);

            return new Cuboid(true, pos, max - pos);
        }

        /// <summary>
        /// Covers both boxes using the smaller min and the larger max on each axis.
        /// </summary>
        public Cuboid Encapsulate(Cuboid cuboid)
        {
            var xMin = Math.Min(cuboid.XMin, XMin);
            var yMin = Math.Min(cuboid.YMin, YMin);
            var zMin = Math.Min(cuboid.ZMin, ZMin);
            var xMax = Math.Max(cuboid.XMax, XMax);
            var yMax = Math.Max(cuboid.YMax, YMax);
            var zMax = Math.Max(cuboid.ZMax, ZMax);

            var pos = new Vector3(xMin, yMin, zMin);
            var max = new Vector3(xMax, yMax, zMax);

            return new Cuboid(true, pos, max - pos);
        }

        #region IEquatable

        /// <summary>
        /// Unity's Vector3 == allows a tiny tolerance, so near-identical cuboids compare equal.
        /// </summary>
        public bool Equals(Cuboid other) => Position == other.Position && Sides == other.Sides;

        #endregion
    }
}
