/*
 * Finds every BoxCollider that intersects a sphere of Radius around this object and writes its
 * world-space centre, its local size and an inverse rotation-and-scale matrix to an XML file. The
 * same sphere is drawn as a yellow gizmo, so the baked area can be seen in the editor.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace NetClient.Core
{
    public class GeoExporter : MonoBehaviour
    {
        public float Radius = 30.0f;

        [XmlRoot("GeoData", Namespace = "GS", IsNullable = false)]
        public class GeoInfo
        {     
            [XmlArray("Items")]
            public List<BoxColliderInfo> List { get; set; }
        }

        public class BoxColliderInfo
        {
            public Vector3 Center { get; set; }
            public Vector3 Size { get; set; }
            public Matrix4x4 Matrix { get; set; }
        }

        public void BakeAndSave()
        {
            // Colliders of any other type that are found in the sphere are skipped below.
            var colliders = Physics.OverlapSphere(transform.position, Radius);
            var boxColliders = new GeoInfo { List = new List<BoxColliderInfo>() };
            foreach (var collider in colliders)
            {
                if (collider is BoxCollider)
                {
                    var box = collider as BoxCollider;
                    var t = box.transform;
                    // Matrix is the inverse of the box's rotation and lossy scale with no
                    // translation, so multiplying a world offset from Center by it gives
                    // coordinates in the box's local frame, where Size applies.
                    boxColliders.List.Add(new BoxColliderInfo { Center = t.TransformPoint(box.center), Size = box.size, Matrix = Matrix4x4.TRS(Vector3.zero, t.rotation, t.lossyScale).inverse });
                }
            }

            var serializer = new XmlSerializer(typeof(GeoInfo));
            // The path is built with backslashes under the working directory, and an existing file
            // there is overwritten.
            TextWriter textWriter = new StreamWriter(Directory.GetCurrentDirectory() + "\\NetShared\\GeoData\\test.xml");
            serializer.Serialize(textWriter, boxColliders);
            textWriter.Close();
        }

        void OnDrawGizmos()
        {
            Gizmos.color = new Color(1, 1, 0);
            Gizmos.DrawWireSphere(transform.position, Radius);
        }
        
    }
}
