// The namespace of the users helpers of the advanced infrastructure. The password tool (Evvovik.Galdedor.PasswordTool.Helpers.StaticResources) imports
// it and calls nothing from it, and no type of it is in the tree, so it is declared here without members.
namespace VelnoLin.Infrastructure.Advanced.Users
{
}
