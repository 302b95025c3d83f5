// A stand-in for the Unity engine, written for this project: axis-aligned bounding boxes (a centre and
// half-sizes called extents).
using System;

namespace UnityEngine
{
    public struct Bounds
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size
        {
            get { return m_Extents * 2f; }
            set { m_Extents = value * 0.5f; }
        }

        public Vector3 extents
        {
            get { return m_Extents; }
            set { m_Extents = value; }
        }

        public Vector3 min
        {
            get { return m_Center - m_Extents; }
            set { SetMinMax(value, max); }
        }

        public Vector3 max
        {
            get { return m_Center + m_Extents; }
            set { SetMinMax(min, value); }
        }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            m_Extents = (max - min) * 0.5f;
            m_Center = min + m_Extents;
        }

        public void Encapsulate(Vector3 point)
        {
            SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
        }

        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.center - bounds.extents);
            Encapsulate(bounds.center + bounds.extents);
        }

        public void Expand(float amount)
        {
            amount *= 0.5f;
            m_Extents += new Vector3(amount, amount, amount);
        }

        public void Expand(Vector3 amount)
        {
            m_Extents += amount * 0.5f;
        }

        // Points on the faces count as inside.
        public bool Contains(Vector3 point)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            return point.x >= lo.x && point.x <= hi.x
                && point.y >= lo.y && point.y <= hi.y
                && point.z >= lo.z && point.z <= hi.z;
        }

        // Touching boxes count as intersecting.
        public bool Intersects(Bounds bounds)
        {
            Vector3 lo = min, hi = max;
            Vector3 olo = bounds.min, ohi = bounds.max;
            return lo.x <= ohi.x && hi.x >= olo.x
                && lo.y <= ohi.y && hi.y >= olo.y
                && lo.z <= ohi.z && hi.z >= olo.z;
        }

        public bool IntersectRay(Ray ray)
        {
            float distance;
            return IntersectRay(ray, out distance);
        }

        // True when the ray's line meets the box at or ahead of the origin. distance is where the ray
        // enters the box; it is negative when the origin is inside (the entry lies behind it).
        public bool IntersectRay(Ray ray, out float distance)
        {
            Vector3 lo = min, hi = max;
            Vector3 o = ray.origin, d = ray.direction;
            double tMin = double.NegativeInfinity;
            double tMax = double.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                double oi = o[i], di = d[i];
                if (Math.Abs(di) < 1e-12)
                {
                    if (oi < lo[i] || oi > hi[i])
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                double t1 = (lo[i] - oi) / di;
                double t2 = (hi[i] - oi) / di;
                if (t1 > t2)
                {
                    double t = t1;
                    t1 = t2;
                    t2 = t;
                }
                if (t1 > tMin) tMin = t1;
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax)
                {
                    distance = 0f;
                    return false;
                }
            }
            if (tMax < 0.0)
            {
                distance = 0f;
                return false;
            }
            distance = (float)tMin;
            return true;
        }

        public Vector3 ClosestPoint(Vector3 point)
        {
            return Vector3.Max(min, Vector3.Min(max, point));
        }

        public float SqrDistance(Vector3 point)
        {
            return (ClosestPoint(point) - point).sqrMagnitude;
        }

        public static bool operator ==(Bounds lhs, Bounds rhs)
        {
            return lhs.center == rhs.center && lhs.extents == rhs.extents;
        }

        public static bool operator !=(Bounds lhs, Bounds rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object other)
        {
            if (!(other is Bounds)) return false;
            Bounds b = (Bounds)other;
            return center.Equals(b.center) && extents.Equals(b.extents);
        }

        public override int GetHashCode()
        {
            return center.GetHashCode() ^ (extents.GetHashCode() << 2);
        }

        public override string ToString()
        {
            return string.Format("Center: {0}, Extents: {1}", m_Center, m_Extents);
        }
    }
}
