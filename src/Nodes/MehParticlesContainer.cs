/*
 * Particle container node that, after running the base ready logic, collects its direct
 * GpuParticles2D children and writes them into the base class's private _particles field using
 * Harmony's Traverse reflection.
 */
using System.Linq;
using Godot;
using HarmonyLib;
using MegaCrit.Sts2.Core.Nodes.Vfx.Utilities;

namespace lifemastermod.Scripts.Nodes
{
    public partial class MehParticlesContainer : NParticlesContainer{
        public override void _Ready()
        {
            base._Ready();
            var particles = new Godot.Collections.Array<GpuParticles2D>();
            // Only direct children are scanned; particle nodes nested deeper are left out.
            foreach (var child in GetChildren().Where(c => c is GpuParticles2D))
            {
                if (child is GpuParticles2D node)
                    particles.Add(node);
            }
            // This runs after base._Ready, so it replaces whatever list the base setup stored in
            // that field.
            Traverse.Create(this).Field("_particles").SetValue(particles);
        }
    }	
    
}
